/*
 * Plays a remote 360 video on a sphere inside fader transitions, optionally with a separate
 * audio-only stream. Start caches scene objects and adds two VideoPlayer components. Play saves
 * the viewer's position, fades in and queues an action that only calls Prepare. The video's
 * prepareCompleted handler then moves the viewer into the sphere, plays and fades out, while a
 * prepared audio player waits in a coroutine for isVideoReady. End of video, errors and Stop fade,
 * return the viewer to the saved position and resume background music.
 */
using System.Collections;
using ScreenFaderComponents.Actions;
using UnityEngine;
using UnityEngine.Video;

public class Wvr360VideoPlayer : MonoBehaviour
{
    public enum PlayerStatus
    {
        Idle,
        Loading,
        Playing,
        Paused
    }

    public PlayerStatus Status;
    string playbackSphereFullName;
    GameObject playbackSphere;
    Renderer playbackRenderer;
    GameObject player;
    GameObject backgroundMusic;
    Vector3 playerInitialPosition;
    GameObject mainCamera;
    AudioSource mainAudioSource;

    VideoPlayer videoPlayer;
    VideoPlayer audioPlayer;

    /// <summary>
    /// isVideoReady is set only by the video prepare handler and gates the audio coroutine; both
    /// Play overloads reset all three flags.
    /// </summary>
    bool isVideoReady;
    bool isAudioReady;
    bool isAudioPlayerNeeded;

    /// <summary>
    /// Pauses every AudioSource on WvrBackgroundMusic, and does nothing if that object was not
    /// found at Start.
    /// </summary>
    void PauseBackgroundMusic()
    {
        if (backgroundMusic == null)
        {
            return;
        }

        var audioSources = backgroundMusic.GetComponents<AudioSource>();

        for (int i = 0; i < audioSources.Length; i++)
        {
            audioSources[i].Pause();
        }
    }

    void ResumeBackgroundMusic()
    {
        if (backgroundMusic == null)
        {
            return;
        }

        var audioSources = backgroundMusic.GetComponents<AudioSource>();

        for (int i = 0; i < audioSources.Length; i++)
        {
            audioSources[i].Play();
        }
    }

    /// <summary>
    /// There is no fade in here because Play already faded in and left the screen that way while
    /// preparing, so this handler only moves, plays and fades out over 1.0.
    /// </summary>
    public void HandleVideoPlayerPrepareCompleted(VideoPlayer source)
    {
        isVideoReady = true;
        Debug.Log("Video player ready");

        // Sets the sphere's yaw to the camera's; for example, a camera yaw of 45 gives (0, 45, 0).
        playbackSphere.transform.eulerAngles = new Vector3(0, mainCamera.transform.rotation.eulerAngles.y, 0);

        PauseBackgroundMusic();

        Fader.Instance
            .StartAction(new MoveGvrViewerAction(), playbackSphere.transform.position)
            .StartAction(new Wvr360VideoPlayerStartPlayback(), source)
            .FadeOut(1.0f);

    }

    /// <summary>
    /// Returns the viewer to the position Play saved, then clears the video source so the next Play
    /// sets a new one.
    /// </summary>
    public void HandleVideoPlayerErrorReceived(VideoPlayer source, string message)
    {
        Debug.LogError("Playback error occured: " + message);

        Fader.Instance
            .FadeIn(MoveGvrViewerAction.Speed)
            .Pause(0.2f)
            .StartAction(new MoveGvrViewerAction(), playerInitialPosition)
            .FadeOut(1.0f);

        // This runs as soon as the handler runs, not as a step after the queued fader actions.
        ResumeBackgroundMusic();

        this.videoPlayer.clip = null;
        this.videoPlayer.url = null;
    }

    public void HandleVideoPlayerLoopPointReached(VideoPlayer source)
    {
        Debug.Log("Video playback ended");

        Fader.Instance
            .FadeIn(MoveGvrViewerAction.Speed)
            .Pause(0.2f)
            .StartAction(new MoveGvrViewerAction(), playerInitialPosition)
            .FadeOut(1.0f);

        ResumeBackgroundMusic();

        this.videoPlayer.clip = null;
        this.videoPlayer.url = null;
    }

    public void HandleAudioPlayerPrepareCompleted(VideoPlayer source)
    {
        isAudioReady = true;
        // Holds the prepared audio; the coroutine plays it only once the video's prepare handler
        // sets isVideoReady, so the audio cannot start ahead of the video.
        source.Pause();
        StartCoroutine(StartAudioWhenVideoIsReady(source));

        Debug.Log("Audio player ready");
    }

    public void HandleAudioPlayerErrorReceived(VideoPlayer source, string message)
    {
        Debug.LogError("Audio playback error occured: " + message);
        source.clip = null;
        source.url = null;
    }

    /// <summary>
    /// The audio track ending clears only the audio player's source; the video plays on to its end.
    /// </summary>
    public void HandleAudioPlayerLoopPointReached(VideoPlayer source)
    {
        source.clip = null;
        source.url = null;
    }

    /// <summary>
    /// Polls once per frame until isVideoReady is true, then plays the given player.
    /// </summary>
    IEnumerator StartAudioWhenVideoIsReady(VideoPlayer audioPlayer)
    {
        while (!isVideoReady)
        {
            yield return null;
        }

        audioPlayer.Play();
    }

    public void Play(string url)
    {
        Debug.Log("Playing video from URL: " + url);

        isAudioReady = false;
        isVideoReady = false;
        isAudioPlayerNeeded = false;

        // Routes video track 0 back to mainAudioSource, which the two-URL Play detaches.
        this.videoPlayer.SetTargetAudioSource(0, this.mainAudioSource);

        // Saved before any move, so the error, end and Stop paths can return here.
        playerInitialPosition = player.transform.position;

        Fader.Instance
            .FadeIn(MoveGvrViewerAction.Speed)
            .Pause(0.2f)
            .StartAction(new Wvr360VideoPlayerStartLoadingVideo(), videoPlayer, url);
    }

    public void Play(string videoUrl, string audioUrl)
    {
        Debug.Log("Playing video from URL: " + videoUrl);
        Debug.Log("Playing audio from URL: " + audioUrl);

        isAudioReady = false;
        isVideoReady = false;
        isAudioPlayerNeeded = true;

        // The video's own track 0 is detached so that sound comes only from audioPlayer, which
        // Start routed to mainAudioSource.
        this.videoPlayer.SetTargetAudioSource(0, null);

        playerInitialPosition = player.transform.position;

        Fader.Instance
            .FadeIn(MoveGvrViewerAction.Speed)
            .Pause(0.2f)
            .StartAction(new Wvr360VideoPlayerStartLoadingAudioAndVideo(), videoPlayer, videoUrl, audioPlayer, audioUrl);
    }

    public void InitializeVideoPlayer()
    {
        this.videoPlayer = this.gameObject.AddComponent<VideoPlayer>();
        this.videoPlayer.renderMode = VideoRenderMode.RenderTexture;
        // The sphere material's main texture must be a RenderTexture, because this explicit cast
        // throws for any other texture type.
        this.videoPlayer.targetTexture = (RenderTexture)playbackRenderer.material.mainTexture;
        this.videoPlayer.waitForFirstFrame = true;
        this.videoPlayer.isLooping = false;
        this.videoPlayer.prepareCompleted += HandleVideoPlayerPrepareCompleted;
        this.videoPlayer.errorReceived += HandleVideoPlayerErrorReceived;
        this.videoPlayer.loopPointReached += HandleVideoPlayerLoopPointReached;
        this.isVideoReady = false;
    }

    /// <summary>
    /// Sets no render mode or texture, so this player only sends its track 0 to mainAudioSource.
    /// </summary>
    public void InitializeAudioPlayer()
    {
        this.audioPlayer = this.gameObject.AddComponent<VideoPlayer>();
        this.audioPlayer.waitForFirstFrame = true;
        this.audioPlayer.isLooping = false;
        this.audioPlayer.SetTargetAudioSource(0, this.mainAudioSource);
        this.audioPlayer.prepareCompleted += HandleAudioPlayerPrepareCompleted;
        this.audioPlayer.errorReceived += HandleAudioPlayerErrorReceived;
        this.audioPlayer.loopPointReached += HandleAudioPlayerLoopPointReached;
        this.isAudioReady = false;
    }

    /// <summary>
    /// Pauses both players directly, with no fade, no music change and no Status update.
    /// </summary>
    public void Pause()
    {
        videoPlayer.Pause();
        audioPlayer.Pause();
    }

    /// <summary>
    /// Stopping and clearing both players happens while the screen is faded in, before the viewer
    /// returns to the saved position.
    /// </summary>
    public void Stop()
    {
        Fader.Instance
            .FadeIn(MoveGvrViewerAction.Speed)
            .Pause(0.2f)
            .StartAction(new Wvr360VideoPlayerStopPlayback(), videoPlayer, audioPlayer)
            .StartAction(new MoveGvrViewerAction(), playerInitialPosition)
            .FadeOut(1.0f);

        ResumeBackgroundMusic();
    }

    /// <summary>
    /// Order matters here: playbackRenderer must be found before InitializeVideoPlayer reads its
    /// material. The lookups chained with GetComponent throw if their object is missing.
    /// </summary>
    void Start()
    {
        player = GameObject.Find("WvrPlayer");
        backgroundMusic = GameObject.Find("WvrBackgroundMusic");
        mainCamera = GameObject.Find("WvrPlayer/MainCamera");
        mainAudioSource = GameObject.Find("WvrPlayer/MainAudioSource").GetComponent<AudioSource>();
        playbackSphereFullName = this.gameObject.name + "/PlaybackSphere";
        playbackSphere = GameObject.Find(playbackSphereFullName);
        playbackRenderer = playbackSphere.GetComponent<Renderer>();

        InitializeVideoPlayer();
        InitializeAudioPlayer();
    }
}
