/*
 * Sets the URL in args[1] on the VideoPlayer in args[0] and starts Prepare, completing at once;
 * Wvr360VideoPlayer plays the video when preparation finishes.
 */
using ScreenFaderComponents.Actions;
using UnityEngine;
using UnityEngine.Video;

public class Wvr360VideoPlayerStartLoadingVideo : IParametrizedAction
{
    public static float Speed = 0.5f;

    public bool Completed { get; set; }

    public void Execute(params object[] args)
    {
        var videoPlayer = (VideoPlayer)args[0];
        var videoUrl = (string)args[1];

        // A null player is only logged, and Completed is still set below.
        if (videoPlayer == null)
        {
            Debug.LogError("Cannot find video player");
        }
        else
        {
            // Only initiate video loading and do not play the video automatically
            videoPlayer.url = videoUrl;
            videoPlayer.Prepare();
        }

        Completed = true;
    }
}
