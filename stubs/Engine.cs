// Engine stand-in: a plain replacement for the few parts of the game engine's API (Unity's names)
// that the project's scripts, the fader, the example and the tests call. It renders nothing and has
// no decoder; time is simulated: Engine.Frame runs one frame at a fixed step and Engine.Reset
// empties the engine between runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Not part of the engine's API: the host's side of the loop.
    /// </summary>
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();

        public static void Reset()
        {
            objects.Clear();
            SceneManager.Reset();
            Fader.instance = null;
        }

        /// <summary>
        /// Calls Start once, then Update, on the components of active objects, resumes coroutines,
        /// then switches scene if one was asked for.
        /// </summary>
        public static void Frame()
        {
            var components = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).ToList();

            foreach (var component in components.Where(c => c.gameObject.alive))
            {
                if (!component.started)
                {
                    component.started = true;
                    Call(component, "Start");
                }

                Call(component, "Update");
            }

            foreach (var behaviour in components.OfType<MonoBehaviour>().Where(c => c.gameObject.alive))
            {
                behaviour.coroutines.RemoveAll(routine => !Logged(routine.MoveNext));
            }

            SceneManager.EndOfFrame();
        }

        static void Call(Component component, string name)
        {
            var method = component.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);

            Logged(() =>
            {
                method?.Invoke(component, null);
                return true;
            });
        }

        /// <summary>
        /// As in the engine, a script's exception is logged and the frame goes on.
        /// </summary>
        static bool Logged(Func<bool> run)
        {
            try
            {
                return run();
            }
            catch (Exception e)
            {
                Debug.LogError((e as TargetInvocationException)?.InnerException ?? e);
                return false;
            }
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public override string ToString() => $"({x}, {y}, {z})";
    }

    public struct Quaternion
    {
        public Vector3 eulerAngles;
    }

    public static class Time
    {
        public static float deltaTime = 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public class GameObject
    {
        public string name;
        public bool activeSelf = true;
        public readonly Transform transform = new Transform();
        internal List<Component> components = new List<Component>();
        internal bool keepOnLoad;

        public GameObject(string name)
        {
            this.name = name;
            transform.gameObject = this;
            Engine.objects.Add(this);
        }

        internal bool alive => Engine.objects.Contains(this);

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        string path => transform.parent == null ? name : transform.parent.gameObject.path + "/" + name;

        /// <summary>
        /// Finds an active object by name, or by a path of names from a root when it holds a '/'.
        /// </summary>
        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(o => o.activeInHierarchy &&
                (name.Contains('/') ? o.path == name.TrimStart('/') : o.name == name));
        }

        public void SetActive(bool value) => activeSelf = value;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        internal bool started;
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 eulerAngles;
        public Transform parent;

        public Quaternion rotation => new Quaternion { eulerAngles = eulerAngles };
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal List<IEnumerator> coroutines = new List<IEnumerator>();

        /// <summary>
        /// Runs the routine up to its first yield now; the rest resumes once a frame.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                coroutines.Add(routine);
            }
        }
    }

    public class Texture
    {
        public string name;
    }

    public class Texture2D : Texture
    {
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
        }
    }

    public class Material
    {
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Texture mainTexture
        {
            get => textures.GetValueOrDefault("_MainTex");
            set => textures["_MainTex"] = value;
        }

        public void SetTexture(string name, Texture value) => textures[name] = value;
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Pause() => isPlaying = false;
    }

    /// <summary>
    /// Fetches a file path, a file:// or an http:// address in the background.
    /// </summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly string url;
        readonly Task<byte[]> download;

        public WWW(string url)
        {
            this.url = url;
            download = Task.Run(() => Fetch(url));
        }

        static async Task<byte[]> Fetch(string url)
        {
            if (!url.StartsWith("http://") && !url.StartsWith("https://"))
            {
                return File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url);
            }

            var response = await client.GetAsync(url);

            if (!response.IsSuccessStatusCode)
            {
                throw new Exception((int)response.StatusCode + " " + response.ReasonPhrase);
            }

            return await response.Content.ReadAsByteArrayAsync();
        }

        public bool isDone => download.IsCompleted;

        public string error => download.IsFaulted ? download.Exception.InnerException.Message : null;

        public string text => error == null ? System.Text.Encoding.UTF8.GetString(download.Result) : "";

        public Texture2D texture => new Texture2D { name = url };

        /// <summary>
        /// The download holds nothing native here, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        public static string EscapeURL(string s) => System.Net.WebUtility.UrlEncode(s);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public enum LoadSceneMode
    {
        Single
    }

    /// <summary>
    /// A load takes effect at the end of the frame: the scene's objects go, then sceneLoaded is
    /// raised for whoever builds the new scene's objects.
    /// </summary>
    public static class SceneManager
    {
        static Scene active;
        static string pending;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName) => pending = sceneName;

        internal static void EndOfFrame()
        {
            if (pending == null)
            {
                return;
            }

            Engine.objects.RemoveAll(o => !o.keepOnLoad);
            active = new Scene { name = pending };
            pending = null;
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            active = default;
            pending = null;
            sceneLoaded = null;
        }
    }
}

namespace UnityEngine.Video
{
    public enum VideoRenderMode
    {
        RenderTexture
    }

    public class VideoClip
    {
    }

    /// <summary>
    /// Prepare reads the source; with no decoder, a source that can be read plays as a clip of
    /// ClipSeconds. Sound goes nowhere.
    /// </summary>
    public class VideoPlayer : Behaviour
    {
        public const float ClipSeconds = 5f;

        public delegate void EventHandler(VideoPlayer source);

        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;
        public event ErrorEventHandler errorReceived;

        public VideoRenderMode renderMode;
        public RenderTexture targetTexture;
        public bool waitForFirstFrame;
        public bool isLooping;
        public VideoClip clip;
        public string url;

        bool preparing;
        bool isPrepared;
        float time;

        public bool isPlaying { get; private set; }

        public bool isPaused { get; private set; }

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source)
        {
        }

        public void Prepare() => preparing = true;

        public void Play()
        {
            isPlaying = isPrepared;
            isPaused = false;
        }

        public void Pause()
        {
            isPaused = isPlaying;
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = isPaused = isPrepared = false;
            time = 0;
        }

        void Update()
        {
            if (preparing)
            {
                preparing = false;
                var source = new WWW(url);

                while (!source.isDone)
                {
                }

                if (source.error != null)
                {
                    errorReceived?.Invoke(this, source.error);
                    return;
                }

                isPrepared = true;
                time = 0;
                prepareCompleted?.Invoke(this);
            }
            else if (isPlaying && (time += Time.deltaTime) >= ClipSeconds)
            {
                Stop();
                loopPointReached?.Invoke(this);
            }
        }
    }
}
