/*
 * Assigns the audio and video URLs to the VideoPlayers in args[2] and args[0], calls Prepare on
 * each and completes at once. Playback begins from Wvr360VideoPlayer's prepareCompleted handlers.
 */
using ScreenFaderComponents.Actions;
using UnityEngine;
using UnityEngine.Video;

public class Wvr360VideoPlayerStartLoadingAudioAndVideo : IParametrizedAction
{
    public static float Speed = 0.5f;

    public bool Completed { get; set; }

    public void Execute(params object[] args)
    {
        var videoPlayer = (VideoPlayer)args[0];
        var videoUrl = (string)args[1];
        var audioPlayer = (VideoPlayer)args[2];
        var audioUrl = (string)args[3];

        if (videoPlayer == null || audioPlayer == null)
        {
            Debug.LogError("Cannot load video/audio players");
        }
        else
        {
            // Only initiate video/audio loading and do not play automatically
            audioPlayer.url = audioUrl;
            audioPlayer.Prepare();
            videoPlayer.url = videoUrl;
            videoPlayer.Prepare();
        }

        // Set on the error path too, so the action always reports completion.
        Completed = true;
    }
}
