/*
 * Calls Play on the VideoPlayer in args[0], which Wvr360VideoPlayer passes once that player is
 * prepared, and completes at once; a null player is only logged.
 */
using ScreenFaderComponents.Actions;
using UnityEngine;
using UnityEngine.Video;

public class Wvr360VideoPlayerStartPlayback : IParametrizedAction
{
    public static float Speed = 0.5f;

    public bool Completed { get; set; }

    public void Execute(params object[] args)
    {
        VideoPlayer videoPlayer = (VideoPlayer)args[0];

        if (videoPlayer == null)
        {
            Debug.LogError("Cannot find video player");
        }
        else
        {
            // Initiate playback
            videoPlayer.Play();
        }

        Completed = true;
    }
}
