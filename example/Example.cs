// The start: does the engine's part for the project's scripts on the engine stand-in. It builds each
// scene's objects as the scene loads, opens Home, then takes one command a line from standard input,
// each the call that a button or key of the scene makes, and prints the state after it.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

/// <summary>
/// Start must run before Run, Settle or State, because they look up objects by name that only exist
/// once Home has been built; GameObject.Find returns null for a missing name and the next call on
/// it throws.
/// </summary>
public static class Example
{
    public static void Main()
    {
        Start();
        Console.WriteLine(State());

        // ReadLine returns null at end of input, which ends the loop and the program.
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Console.WriteLine(Run(line));
        }
    }

    public static void Start()
    {
        // Reset empties the object list, drops every sceneLoaded handler and forgets the fader, so
        // calling Start again, as each test does, neither keeps old objects nor builds each scene
        // twice.
        Engine.Reset();
        // Subscribed before LoadScene, because the load only takes effect at the end of the next
        // frame and raises sceneLoaded then.
        SceneManager.sceneLoaded += (scene, mode) => Build(scene.name);
        SceneManager.LoadScene("Home");
        // Nothing loads until a frame runs: the first frame switches to Home and builds it, and
        // the second calls the new components' Start.
        Settle();
    }

    /// <summary>
    /// The position is stored as given, not relative to the parent, since Transform keeps no link
    /// between the two; a null parent makes a root, whose path for Find is its bare name.
    /// </summary>
    static GameObject Add(string name, GameObject parent = null, Vector3 position = default)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.parent = parent?.transform;
        gameObject.transform.position = position;
        return gameObject;
    }

    /// <summary>
    /// The objects that the scripts look up, the same in every scene; Home also resets the room.
    /// </summary>
    static void Build(string sceneName)
    {
        var player = Add("WvrPlayer");
        // The camera's 30-degree yaw is what the image test sees again as -60 on the preview
        // sphere.
        Add("MainCamera", player).transform.eulerAngles = new Vector3(0, 30, 0);
        Add("MainAudioSource", player).AddComponent<AudioSource>();
        // The music starts playing in every scene as it is built.
        Add("WvrBackgroundMusic").AddComponent<AudioSource>().Play();

        var video = Add("VideoPlayer");
        video.AddComponent<Wvr360VideoPlayer>();
        // The tests expect the player at this sphere's position (0, 0, 20) while a video plays.
        Add("PlaybackSphere", video, new Vector3(0, 0, 20)).AddComponent<Renderer>().material.mainTexture = new RenderTexture(1920, 1080, 0);

        var image = Add("ImageViewer");
        image.AddComponent<Wvr360ImageViewer>();
        // No texture is set, so State reports preview=none until an image is shown.
        Add("PreviewSphere", image, new Vector3(0, 0, -20)).AddComponent<Renderer>();

        var keyboard = Add("Keyboard").AddComponent<WvrKeyboard>();
        // Inactive objects are invisible to GameObject.Find, so State shows keyboardError=hidden
        // until ShowErrorMessage activates this one; that method reaches the keyboard through the
        // static set in Start, which only runs on the frame after the build.
        keyboard.errorMessage = Add("ErrorMessage", keyboard.gameObject);
        keyboard.errorMessage.SetActive(false);

        var menus = Add("Menus").AddComponent<ShowItWorksMenu>();
        menus.mainMenu = Add("MainMenu", menus.gameObject);
        menus.howItWorksMenu = Add("HowItWorksMenu", menus.gameObject);
        // With this menu inactive, Find("Menus/MainMenu") succeeds and State reports menu=main.
        menus.howItWorksMenu.SetActive(false);

        Add("SceneLoader").AddComponent<WvrSceneLoader>();

        if (sceneName == "Home")
        {
            // Only Home gets this object; the other scenes are built the same way without it.
            Add("SceneReset").AddComponent<WvrLoadedSceneReset>();
        }
    }

    /// <summary>
    /// If no active object has the name, GameObject.Find gives null and this throws; a missing
    /// component gives default instead.
    /// </summary>
    static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    public static string Run(string line)
    {
        // Empty entries are dropped, so doubled spaces don't shift the words; a blank line gives
        // no words, FirstOrDefault yields null and the command is reported as unknown.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var argument = words.Length > 1 ? words[1] : string.Empty;
        // The scripts are looked up anew on every call, because a scene change replaces every
        // object.
        var loader = Find<WvrSceneLoader>("SceneLoader");
        var menus = Find<ShowItWorksMenu>("Menus");
        var viewer = Find<Wvr360ImageViewer>("ImageViewer");
        var video = Find<Wvr360VideoPlayer>("VideoPlayer");

        switch (words.FirstOrDefault())
        {
            // Only the second word is kept, so "type 12 34" sets the text to "12" and a bare
            // "type" empties it.
            case "type": WvrKeyboard.text = argument; break;
            case "enter": loader.LoadSceneFromKeyboardInput(); break;
            case "home": loader.GoToHomeScene(); break;
            case "backyard": loader.GoToBackyardScene(); break;
            case "apartment": loader.GoToApartmentScene(); break;
            case "howitworks": menus.ShowHowItWorksMenu(); break;
            case "mainmenu": menus.ShowMainMennu(); break;
            case "image": viewer.Start360ImagePreviewFromUrl(argument); break;
            case "endimage": viewer.End360ImagePreview(); break;
            // This case must stay above the plain "play": with three words, e.g. "play v.mp4
            // a.mp4", it passes a video and a separate audio address.
            case "play" when words.Length > 2: video.Play(argument, words[2]); break;
            case "play": video.Play(argument); break;
            case "pause": video.Pause(); break;
            case "stop": video.Stop(); break;
            case "wait":
                // Seconds are parsed culture-free, so "2.5" works under any locale; each frame
                // takes 0.02 s off, so "wait 5" runs about 250 frames. A missing or non-numeric
                // argument makes float.Parse throw, and Run does not catch it.
                for (var left = float.Parse(argument, CultureInfo.InvariantCulture); left > 0; left -= Time.deltaTime)
                {
                    Engine.Frame();
                }
                break;
            // Returns without running frames, so an unknown command changes nothing.
            default: return "Unknown command: " + line;
        }

        // Lets fades and scene changes started by the command finish before the state is read.
        Settle();
        return State();
    }

    /// <summary>
    /// Runs frames until the fader has had nothing to do for a few frames in a row.
    /// </summary>
    public static void Settle()
    {
        // idle goes back to 0 on any frame where the fader still has steps, so the loop ends only
        // after five idle frames in a row; with nothing queued it runs exactly five frames. There
        // is no upper bound, so a step that never completes keeps it looping.
        for (var idle = 0; idle < 5; idle = Fader.Instance.IsBusy ? 0 : idle + 1)
        {
            Engine.Frame();
        }
    }

    public static string State()
    {
        // State expects two VideoPlayer components here, reporting the first as video and the
        // second as audio; with fewer, players[1] throws.
        var players = GameObject.Find("VideoPlayer").GetComponents<VideoPlayer>();
        var preview = Find<Renderer>("ImageViewer/PreviewSphere").material.mainTexture;
        // Opacity 1 reads as black, 0 as clear, anything between as fading.
        var opacity = Fader.Instance.Opacity;

        return "scene=" + SceneManager.GetActiveScene().name
            + " player=" + GameObject.Find("WvrPlayer").transform.position
            + " screen=" + (opacity >= 1 ? "black" : opacity <= 0 ? "clear" : "fading")
            + " room=" + Fields(WvrServices.SceneLoaded)
            + " keyboardError=" + (GameObject.Find("Keyboard/ErrorMessage") != null ? "shown" : "hidden")
            + " menu=" + (GameObject.Find("Menus/MainMenu") != null ? "main" : "how-it-works")
            + " preview=" + (preview == null ? "none" : preview.name)
            + " video=" + Player(players[0]) + " audio=" + Player(players[1])
            + " music=" + (Find<AudioSource>("WvrBackgroundMusic").isPlaying ? "playing" : "paused");
    }

    /// <summary>
    /// Playing takes precedence over paused; a null url prints "none".
    /// </summary>
    static string Player(VideoPlayer player) => (player.isPlaying ? "playing" : player.isPaused ? "paused" : "stopped") + ":" + (player.url ?? "none");

    /// <summary>
    /// An object's public fields, lists item by item.
    /// </summary>
    static string Fields(object value)
    {
        // Strings must be caught here, before the IEnumerable test below, or they would print char
        // by char; null prints "none".
        if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
        {
            return value?.ToString() ?? "none";
        }

        if (value is IEnumerable list)
        {
            // Each element is printed by the same rules, e.g. three answers give [x; y; z].
            return "[" + string.Join("; ", list.Cast<object>().Select(Fields)) + "]";
        }

        // Only public instance fields are listed, not properties, and nested values recurse: a
        // Vector3 at the origin prints as {x=0 y=0 z=0}.
        return "{" + string.Join(" ", value.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => f.Name + "=" + Fields(f.GetValue(value)))) + "}";
    }
}
