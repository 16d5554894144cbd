using ScreenFaderComponents.Actions;
using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// Expects the video player at args[0] and the audio player at args[1]; the audio player may be
/// null.
/// </summary>
public class Wvr360VideoPlayerStopPlayback : IParametrizedAction
{
    public static float Speed = 0.5f;

    public bool Completed { get; set; }

    public void Execute(params object[] args)
    {
        var videoPlayer = (VideoPlayer)args[0];
        var audioPlayer = (VideoPlayer)args[1];

        if (videoPlayer == null)
        {
            Debug.LogError("Cannot find video player");
        }
        else
        {
            // Stop current video
            videoPlayer.Stop();

            // Reset source info to force re-buffering
            videoPlayer.clip = null;
            videoPlayer.url = null;
        }

        // Handled apart from the video, so it still stops when the video player is missing.
        if (audioPlayer != null)
        {
            // Stop current audio
            audioPlayer.Stop();

            // Reset source info to force re-buffering
            audioPlayer.clip = null;
            audioPlayer.url = null;
        }

        Completed = true;
    }
}
