/*
 * Drives each job as a player would, through Example.Run commands, then checks the scene, the
 * player's position, the fader, the menus and the two video players. Objects are looked up by the
 * names Example.Build gives them. The static constructor writes empty stream files and starts the
 * video address service once for the class. Each instance constructor rewrites the room database
 * and restarts the engine in Home, so the tests share static state and rely on running one at a
 * time, which the assembly attribute enforces. Deserializer tests skip the scene and read
 * snapshots straight from a written file.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Firebase.Database;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using WvrSceneItems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The jobs through the example's scene, the engine stand-in's frames, a small database and the
/// video address service on a free loopback port. Each test starts from an empty engine in Home.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Codes are stored dashed every third character. 111-222 has an unknown template and 222-333 a
    /// season outside the enum, so both should be refused; 123-456-7 covers a seven-digit code.
    /// </summary>
    const string Rooms = @"{'scenes': {
        '123-456': {'template': 'backyard', 'season': 'summer', 'content': [
            {'type': 'billboard', 'placeholder_id': 1, 'image_url': 'board.png'},
            {'type': 'question', 'placeholder_id': 2, 'question': 'Q?', 'correct_answer': 2, 'possible_answers': ['x', 'y', 'z']},
            {'type': 'image', 'placeholder_id': 3, 'image_url': 'pic.jpg', 'projection': 'rectangular'},
            {'type': 'youtube_video', 'placeholder_id': 4, 'video_url': 'https://youtu.be/c', 'projection': '360'}]},
        '654-321': {'template': 'apartment'},
        '123-456-7': {'template': 'apartment'},
        '111-222': {'template': 'castle'},
        '222-333': {'template': 'backyard', 'season': 'monsoon'}}}";

    /// <summary>
    /// One folder serves as the stream folder for the service and as the place where missing.mp4
    /// and missing.json are never written.
    /// </summary>
    static readonly string Videos = Directory.CreateTempSubdirectory().FullName;
    static readonly Vector3 Origin = new Vector3(0, 0, 0);
    static readonly Vector3 PlaybackSphere = new Vector3(0, 0, 20);
    /// <summary>
    /// These match the sphere positions Example.Build uses; the player stands at Origin when no
    /// media is open.
    /// </summary>
    static readonly Vector3 PreviewSphere = new Vector3(0, 0, -20);

    static JobTests()
    {
        // Names follow videoId-quality: a has 1080 and 360, b has 720 and 360, c has only 360. The
        // files are empty because the engine's VideoPlayer only checks that a source can be read.
        foreach (var name in new[] { "a-1080", "a-360", "b-720", "b-360", "c-360" })
        {
            File.WriteAllText(Path.Combine(Videos, name + ".mp4"), "");
        }

        var address = LoopbackAddress();
        YoutubeService.Start(new Uri(address).Port, Videos);
        // The address ends in '/', so RequestVideo appending "video?url=..." reaches the service's
        // /video path.
        Environment.SetEnvironmentVariable("WVR_YOUTUBE_API", address);
    }

    static string LoopbackAddress()
    {
        // Port 0 lets the system pick a free port, which is read and released so a listener can
        // bind it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return "http://127.0.0.1:" + port + "/";
    }

    public JobTests()
    {
        // Every test gets a fresh database file and a fresh engine in Home.
        Snapshot(Rooms);
        Example.Start();
    }

    /// <summary>
    /// Makes the JSON (with ' for ") the database and reads its root.
    /// </summary>
    static DataSnapshot Snapshot(string json)
    {
        // A new file each call, with the environment variable pointed at it; the empty path splits
        // into no keys, so the root snapshot comes back.
        var file = Path.GetTempFileName();
        File.WriteAllText(file, json.Replace('\'', '"'));
        Environment.SetEnvironmentVariable("FIREBASE_DATABASE_FILE", file);
        return FirebaseDatabase.DefaultInstance.GetReference("").GetValueAsync().Result;
    }

    static Vector3 Player => GameObject.Find("WvrPlayer").transform.position;

    static VideoPlayer[] Players => GameObject.Find("VideoPlayer").GetComponents<VideoPlayer>();

    static bool MusicPlaying => GameObject.Find("WvrBackgroundMusic").GetComponent<AudioSource>().isPlaying;

    /// <summary>
    /// Find sees only active objects, so this is true exactly when the error message has been
    /// activated.
    /// </summary>
    static bool ErrorShown => GameObject.Find("Keyboard/ErrorMessage") != null;

    static string Scene => SceneManager.GetActiveScene().name;

    [Fact]
    public void RoomOpensByItsCode()
    {
        // "123456" is expected to open room 123-456.
        Example.Run("type 123456");
        Example.Run("enter");

        var room = Assert.IsType<WvrScenes.Backyard>(WvrServices.SceneLoaded);
        Assert.Equal(("Backyard", "123-456", "backyard", WvrScene.Season.Summer), (Scene, room.id, room.template, room.season));
        Assert.Equal(new[] { "billboard", "question", "image", "youtube_video" }, room.content.Select(item => item.type));
        // The screen ends clear after the fade-out the fader queues on every scene load.
        Assert.Equal(0f, Fader.Instance.Opacity);

        // A second code opens another room from inside the backyard.
        Example.Run("type 654321");
        Example.Run("enter");

        Assert.Equal(("Apartment", "654-321"), (Scene, WvrServices.SceneLoaded.id));
    }

    [Fact]
    public void ScenesOpenDirectlyAndHomeClearsTheRoom()
    {
        // The scene opens without any code, so no room is needed.
        Example.Run("backyard");
        Assert.Equal("Backyard", Scene);

        Example.Run("type 123456");
        Example.Run("enter");
        // Switching to the apartment keeps the room loaded; only going Home clears it.
        Example.Run("apartment");
        Assert.Equal("Apartment", Scene);
        Assert.NotNull(WvrServices.SceneLoaded);

        Example.Run("home");
        Assert.Equal("Home", Scene);
        Assert.Null(WvrServices.SceneLoaded);
    }

    [Fact]
    public void ItemsAreReadWithTheirFieldsAndInvalidOrUnknownOnesSkipped()
    {
        // The poster has an unknown type, the sixth item has no type and the second billboard has
        // placeholder 0, so only ids 1 to 4 should survive, in order.
        var items = WvrSceneItemsDeserializer.Deserialize(Snapshot(@"[
            {'type': 'billboard', 'placeholder_id': 1, 'image_url': 'board.png'},
            {'type': 'poster', 'placeholder_id': 5, 'image_url': 'p.png'},
            {'placeholder_id': 6},
            {'type': 'question', 'placeholder_id': 2, 'question': 'Q?', 'correct_answer': 2, 'possible_answers': ['x', 'y', 'z']},
            {'type': 'billboard', 'placeholder_id': 0, 'image_url': 'board.png'},
            {'type': 'image', 'placeholder_id': 3, 'image_url': 'pic.jpg', 'projection': 'rectangular'},
            {'type': 'youtube_video', 'placeholder_id': 4, 'video_url': 'https://youtu.be/c', 'projection': '360'}]"));

        Assert.Equal(new long[] { 1, 2, 3, 4 }, items.Select(item => item.placeholderId));
        Assert.Equal("board.png", ((Billboard)items[0]).imageUrl);
        var question = (Question)items[1];
        Assert.Equal(("Q?", 2L, "x y z"), (question.question, question.correctAnswer, string.Join(" ", question.answers)));
        Assert.Equal(("pic.jpg", Image.Projection.Rectangular), (((Image)items[2]).url, ((Image)items[2]).projection));
        // Projection '360' reads as Spherical.
        Assert.Equal(("https://youtu.be/c", YoutubeVideo.Projection.Spherical), (((YoutubeVideo)items[3]).youtube_video_url, ((YoutubeVideo)items[3]).projection));
        Assert.All(items, item => Assert.True(item.isAssociatedToPlaceholder));
    }

    [Fact]
    public void YoutubeAddressesFallBackFrom1080To720To360()
    {
        // The watch link with &t=4 still yields id b.
        var videos = WvrSceneItemsDeserializer.Deserialize(Snapshot(@"[
            {'type': 'youtube_video', 'placeholder_id': 1, 'video_url': 'https://www.youtube.com/watch?v=a'},
            {'type': 'youtube_video', 'placeholder_id': 2, 'video_url': 'https://www.youtube.com/watch?v=b&t=4'},
            {'type': 'youtube_video', 'placeholder_id': 3, 'video_url': 'https://youtu.be/c'}]")).Cast<YoutubeVideo>()
            .Select(video => (Path.GetFileName(video.videoUrl), Path.GetFileName(video.audioTrackUrl)));

        // a has 1080, so it plays a-1080 with a-360 as audio; b falls back to 720 with b-360
        // audio; c has only 360, which becomes the video with no separate audio.
        Assert.Equal(new[] { ("a-1080.mp4", "a-360.mp4"), ("b-720.mp4", "b-360.mp4"), ("c-360.mp4", null) }, videos);
    }

    [Fact]
    public void ImagePreviewFromAnAddressOrATextureAndBack()
    {
        // Taken once, since no scene change happens in this test and the renderer stays the same
        // object.
        var renderer = GameObject.Find("ImageViewer/PreviewSphere").GetComponent<Renderer>();
        var file = Path.Combine(Videos, "a-360.mp4");

        // A plain file path is a valid address, and the texture is named after the address.
        Example.Run("image " + file);
        Assert.Equal((file, PreviewSphere), (renderer.material.mainTexture.name, Player));
        // 30 - 90 is the camera's 30-degree yaw turned back a quarter.
        Assert.Equal(new Vector3(0, 30 - 90, 0), GameObject.Find("ImageViewer/PreviewSphere").transform.eulerAngles);

        Example.Run("endimage");
        // Ending the preview removes the texture and returns the player to the origin.
        Assert.Equal((null, Origin), (renderer.material.mainTexture, Player));

        var texture = new Texture2D();
        GameObject.Find("ImageViewer").GetComponent<Wvr360ImageViewer>().Start360ImagePreview(texture);
        // Settle is needed because the preview starts outside Run, which would otherwise settle.
        Example.Settle();
        Assert.Equal((texture, PreviewSphere), (renderer.material.mainTexture, Player));

        // The frames go on while the image downloads; the preview opens once it has arrived.
        Example.Run("endimage");
        using var server = new HttpListener();
        server.Prefixes.Add(LoopbackAddress());
        server.Start();
        GameObject.Find("ImageViewer").GetComponent<Wvr360ImageViewer>().Start360ImagePreviewFromUrl(server.Prefixes.First() + "slow.jpg");
        // 100 frames must finish within 10 s on another thread, proving a frame doesn't block on
        // the pending download.
        Assert.True(Task.Run(() => { for (var i = 0; i < 100; i++) Engine.Frame(); }).Wait(10000));
        // While waiting, the screen stays black and nothing is shown yet.
        Assert.Equal((null, Origin, 1f), (renderer.material.mainTexture, Player, Fader.Instance.Opacity));

        // An empty success reply completes the download, and Settle lets the preview open.
        server.GetContext().Response.Close();
        Example.Settle();
        Assert.Equal((server.Prefixes.First() + "slow.jpg", PreviewSphere), (renderer.material.mainTexture.name, Player));
    }

    [Fact]
    public void VideoFromOneAddressPlaysToItsEndOrFails()
    {
        // A single readable file plays; the player moves to the playback sphere and the music
        // pauses.
        Example.Run("play " + Path.Combine(Videos, "c-360.mp4"));
        Assert.Equal((true, PlaybackSphere, false), (Players[0].isPlaying, Player, MusicPlaying));

        // ClipSeconds is 5, so about 250 frames run and the clip reaches its end.
        Example.Run("wait " + VideoPlayer.ClipSeconds);
        Assert.Equal((false, Origin, true, null), (Players[0].isPlaying, Player, MusicPlaying, Players[0].url));

        // An unreadable file leaves no url and a clear screen.
        Example.Run("play " + Path.Combine(Videos, "missing.mp4"));
        Assert.Equal((null, 0f), (Players[0].url, Fader.Instance.Opacity));
    }

    [Fact]
    public void VideoWithSeparateAudioPlaysPausesAndStops()
    {
        var audio = Path.Combine(Videos, "b-360.mp4");

        // With an unreadable video, the readable audio track must not play either.
        Example.Run("play " + Path.Combine(Videos, "missing.mp4") + " " + audio);
        Assert.False(Players[1].isPlaying);

        Example.Run("play " + Path.Combine(Videos, "b-720.mp4") + " " + audio);
        Assert.Equal((true, true, PlaybackSphere), (Players[0].isPlaying, Players[1].isPlaying, Player));

        // The audio track ending first leaves the video to play to its end.
        GameObject.Find("VideoPlayer").GetComponent<Wvr360VideoPlayer>().HandleAudioPlayerLoopPointReached(Players[1]);
        // The video keeps its url and goes on after the audio track's end.
        Assert.NotNull(Players[0].url);

        Example.Run("pause");
        // Pause is expected to reach both players.
        Assert.Equal((true, true), (Players[0].isPaused, Players[1].isPaused));

        Example.Run("stop");
        // Stop clears both players and the url, returns the player and resumes the music.
        Assert.Equal((false, false, null, Origin, true), (Players[0].isPaused, Players[1].isPlaying, Players[0].url, Player, MusicPlaying));
    }

    [Fact]
    public void MenusSwitch()
    {
        Example.Run("howitworks");
        Assert.Equal((true, false), (GameObject.Find("Menus/HowItWorksMenu") != null, GameObject.Find("Menus/MainMenu") != null));

        Example.Run("mainmenu");
        Assert.Equal((false, true), (GameObject.Find("Menus/HowItWorksMenu") != null, GameObject.Find("Menus/MainMenu") != null));
    }

    [Fact]
    public void MoveAndActivateRunsAsAFaderStep()
    {
        // The object starts inactive so the action's activation shows.
        var hidden = new GameObject("Hidden");
        hidden.SetActive(false);

        Fader.Instance.StartAction(new MoveGvrViewerAndActivateObjectAction(), new Vector3(1, 2, 3), new[] { hidden });
        // Only frames run queued fader steps, so Settle lets the action execute and complete.
        Example.Settle();

        Assert.Equal((new Vector3(1, 2, 3), true), (Player, hidden.activeSelf));
    }

    [Fact]
    public void EmptyCodeDoesNothingAndCodesAreDashedEveryThirdCharacter()
    {
        WvrKeyboard.text = "";
        // Called directly, since Run with "type" and no word would also empty the text; the fader
        // staying idle shows nothing was started.
        GameObject.Find("SceneLoader").GetComponent<WvrSceneLoader>().LoadSceneFromKeyboardInput();
        Assert.False(Fader.Instance.IsBusy);

        // Seven digits are expected to give 123-456-7.
        Example.Run("type 1234567");
        Example.Run("enter");
        Assert.Equal("123-456-7", WvrServices.SceneLoaded.id);
    }

    [Theory]
    [InlineData("999999")]
    [InlineData("111222")]
    [InlineData("222333")]
    [InlineData("123456", "missing.json")]
    public void UnknownCodeInvalidDataOrAFailedRequestShowsTheKeyboardErrorOnAClearScreen(string code, string database = null)
    {
        if (database != null)
        {
            // Set after the constructor, so GetValueAsync reads a path that doesn't exist and its
            // task fails.
            Environment.SetEnvironmentVariable("FIREBASE_DATABASE_FILE", Path.Combine(Videos, database));
        }

        Example.Run("type " + code);
        Example.Run("enter");

        Assert.Equal(("Home", true, 0f), (Scene, ErrorShown, Fader.Instance.Opacity));
        Assert.Null(WvrServices.SceneLoaded);
    }

    [Theory]
    [InlineData("{'type': 'billboard', 'placeholder_id': 1}")]
    [InlineData("{'type': 'billboard', 'placeholder_id': 0, 'image_url': 'b.png'}")]
    [InlineData("{'type': 'question', 'placeholder_id': 1, 'question': '', 'correct_answer': 0, 'possible_answers': ['x', 'y', 'z']}")]
    [InlineData("{'type': 'question', 'placeholder_id': 1, 'question': 'Q?', 'correct_answer': '0', 'possible_answers': ['x', 'y', 'z']}")]
    [InlineData("{'type': 'question', 'placeholder_id': 1, 'question': 'Q?', 'correct_answer': 0, 'possible_answers': ['x', 'y']}")]
    [InlineData("{'type': 'question', 'placeholder_id': 0, 'question': 'Q?', 'correct_answer': 0, 'possible_answers': ['x', 'y', 'z']}")]
    [InlineData("{'type': 'image', 'image_url': 'i.jpg'}")]
    [InlineData("{'type': 'image', 'placeholder_id': 1, 'image_url': 7}")]
    [InlineData("{'type': 'image', 'placeholder_id': 1, 'image_url': 'i.jpg', 'projection': 'flat'}")]
    [InlineData("{'type': 'youtube_video', 'video_url': 'https://youtu.be/c'}")]
    [InlineData("{'type': 'youtube_video', 'placeholder_id': 1, 'video_url': ''}")]
    [InlineData("{'type': 'youtube_video', 'placeholder_id': 1, 'video_url': 'https://youtu.be/c', 'projection': 'flat'}")]
    public void InvalidItemDataIsRejected(string item)
    {
        // The snapshot's root is the item itself, passed on without the list.
        Assert.Null(WvrSceneItemsDeserializer.DataSnapshotToItem(Snapshot(item)));
    }
}
