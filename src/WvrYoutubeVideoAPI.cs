using System;
using UnityEngine;

/// <summary>
/// Asks the video address service, whose address is the setting WVR_YOUTUBE_API, for a video's stream.
/// </summary>
public static class WvrYoutubeVideoAPI
{
    /// <summary>
    /// Returns the stream's address at that quality, or null when there is none or the request fails.
    /// </summary>
    public static string RequestVideo(string youtubeUrl, int quality)
    {
        var www = new WWW(Environment.GetEnvironmentVariable("WVR_YOUTUBE_API") + "video?url=" + WWW.EscapeURL(youtubeUrl) + "&quality=" + quality);

        // Busy-waits, since the item's constructor needs the address at once.
        while (!www.isDone)
        {
        }

        if (www.error != null)
        {
            Debug.LogWarning("No " + quality + " stream for " + youtubeUrl + ": " + www.error);

            return null;
        }

        return www.text;
    }
}
