// Stand-in for the Unity 4 engine's services (Time, Input, Application, PlayerPrefs, Resources, Debug,
// GUILayout, WWW, WaitForSeconds/Coroutine): only what the game's scripts call. Time and input come from
// UnityHost's frame loop; PlayerPrefs are kept in the JSON file that UNITY_PREFS names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Time.deltaTime here is always the host's fixed FrameTime times timeScale, not the measured
    /// length of the last frame as in Unity.
    /// </summary>
    public static class Time
    {
        private static float m_timeScale = 1f;
        internal static double now;

        /// <summary>
        /// Seconds of the last frame, scaled by timeScale (0 while paused).
        /// </summary>
        public static float deltaTime { get; internal set; }

        /// <summary>
        /// Scaled seconds since the start.
        /// </summary>
        public static float time
        {
            get { return (float)now; }
        }

        public static float timeScale
        {
            get { return m_timeScale; }
            set { m_timeScale = value; }
        }
    }

    /// <summary>
    /// Only None and Escape are defined, unlike Unity's KeyCode, which names every key and mouse
    /// button.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public static class Input
    {
        internal static bool buttonDown;
        internal static KeyCode keyDown;

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetMouseButtonDown(int button)
        {
            // Only the left button (0) can report a press in this stub; Unity also reports buttons
            // 1 and 2.
            return button == 0 && buttonDown;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return key != KeyCode.None && keyDown == key;
        }
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; }

        public static int loadedLevel { get; internal set; }

        public static int targetFrameRate { get; set; }

        /// <summary>
        /// Loads the scene that the host registered under this name at the end of the frame.
        /// </summary>
        public static void LoadLevel(string name)
        {
            UnityHost.RequestLoad(name);
        }

        public static void Quit()
        {
            UnityHost.QuitRequested = true;
            UnityHost.Record("quit");
        }

        public static void OpenURL(string url)
        {
            // The URL is only written to the host log; no browser or app is opened, unlike Unity.
            UnityHost.Record("open url " + url);
        }
    }

    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        private static readonly object sync = new object();
        private static Store store;

        private static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PREFS");
                return string.IsNullOrEmpty(path) ? "prefs.json" : path;
            }
        }

        private static Store Load()
        {
            if (store == null)
            {
                store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : new Store();
            }
            return store;
        }

        private static void Save()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(store, Formatting.Indented));
        }

        /// <summary>
        /// Forgets the values in memory, so the next call reads the file again.
        /// </summary>
        internal static void Reload()
        {
            lock (sync)
            {
                store = null;
            }
        }

        public static int GetInt(string key)
        {
            lock (sync)
            {
                int v;
                return Load().ints.TryGetValue(key, out v) ? v : 0;
            }
        }

        public static void SetInt(string key, int value)
        {
            lock (sync)
            {
                Load().ints[key] = value;
                // Each set writes the whole file at once, unlike Unity, which keeps values in
                // memory until PlayerPrefs.Save or quit.
                Save();
            }
        }

        public static float GetFloat(string key)
        {
            lock (sync)
            {
                float v;
                return Load().floats.TryGetValue(key, out v) ? v : 0f;
            }
        }

        public static string GetString(string key)
        {
            lock (sync)
            {
                string v;
                return Load().strings.TryGetValue(key, out v) ? v : "";
            }
        }

        public static void SetString(string key, string value)
        {
            lock (sync)
            {
                Load().strings[key] = value;
                Save();
            }
        }

        public static bool HasKey(string key)
        {
            lock (sync)
            {
                Store s = Load();
                return s.ints.ContainsKey(key) || s.floats.ContainsKey(key) || s.strings.ContainsKey(key);
            }
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Material> loaded = new Dictionary<string, Material>();

        /// <summary>
        /// The asset at that path: a blank placeholder material named after it, the same one each time.
        /// </summary>
        public static Object Load(string path)
        {
            lock (loaded)
            {
                Material m;
                // An unknown path still gives a new blank material here, unlike Unity, which
                // returns null when no asset is at that path.
                if (!loaded.TryGetValue(path, out m))
                {
                    m = new Material();
                    m.name = path;
                    loaded[path] = m;
                }
                return m;
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            // Messages go to the host's in-memory log with a "log " or "warning " prefix instead
            // of Unity's console.
            UnityHost.Record("log " + message);
        }

        public static void LogWarning(object message)
        {
            UnityHost.Record("warning " + message);
        }
    }

    public sealed class GUILayoutOption
    {
    }

    /// <summary>
    /// Immediate-mode GUI: nothing is drawn and no button is ever pressed.
    /// </summary>
    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options)
        {
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return false;
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// A running coroutine. It resumes after the frame's Update: on a later frame for a null yield,
    /// once scaled time has passed for WaitForSeconds, when a nested coroutine ends, or when a WWW is done.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour owner;
        private readonly IEnumerator routine;
        private readonly List<Coroutine> waiters = new List<Coroutine>();
        private int resumeFrame;
        private double resumeTime;
        private Coroutine waitOn;
        private WWW waitWww;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Ready
        {
            get
            {
                if (done)
                {
                    return false;
                }
                if (waitOn != null)
                {
                    return waitOn.done;
                }
                if (waitWww != null)
                {
                    return waitWww.isDone;
                }
                return UnityHost.frameCount > resumeFrame && Time.now >= resumeTime - 1e-6;
            }
        }

        internal void Resume()
        {
            object current;
            try
            {
                if (!routine.MoveNext())
                {
                    Finish();
                    return;
                }
                current = routine.Current;
            }
            catch (Exception e)
            {
                UnityHost.Exception(e);
                Finish();
                return;
            }
            resumeFrame = UnityHost.frameCount;
            resumeTime = 0;
            waitOn = null;
            waitWww = null;
            if (current is WaitForSeconds)
            {
                resumeTime = Time.now + ((WaitForSeconds)current).seconds;
            }
            else if (current is Coroutine)
            {
                waitOn = (Coroutine)current;
                if (!waitOn.done)
                {
                    waitOn.waiters.Add(this);
                }
            }
            else if (current is WWW)
            {
                waitWww = (WWW)current;
            }
        }

        internal void Stop()
        {
            done = true;
            waiters.Clear();
        }

        private void Finish()
        {
            done = true;
            owner.coroutines.Remove(this);
            foreach (Coroutine w in waiters.ToArray())
            {
                if (!w.done && w.waitOn == this)
                {
                    w.Resume();
                }
            }
            waiters.Clear();
        }
    }

    /// <summary>
    /// Fetches its URL for real (http, https or file) in the background; yield it to wait.
    /// </summary>
    public sealed class WWW
    {
        private static readonly HttpClient http = new HttpClient();
        private readonly Task<byte[]> fetch;

        public WWW(string url)
        {
            this.url = url;
            if (url.StartsWith("file://", StringComparison.Ordinal))
            {
                fetch = Task.Run(() => File.ReadAllBytes(new Uri(url).LocalPath));
            }
            else
            {
                fetch = http.GetByteArrayAsync(url);
            }
        }

        public string url { get; private set; }

        public bool isDone
        {
            get { return fetch.IsCompleted; }
        }

        public string error
        {
            get { return fetch.IsFaulted ? fetch.Exception.GetBaseException().Message : null; }
        }

        public byte[] bytes
        {
            get { return fetch.Status == TaskStatus.RanToCompletion ? fetch.Result : new byte[0]; }
        }

        /// <summary>
        /// A texture holding the fetched bytes (its size read from a PNG header, else 8 x 8).
        /// </summary>
        public Texture2D texture
        {
            get
            {
                try
                {
                    fetch.Wait();
                }
                catch (AggregateException)
                {
                }
                byte[] b = bytes;
                bool png = b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
                Texture2D tex = png ? new Texture2D(ReadInt(b, 16), ReadInt(b, 20)) : new Texture2D(8, 8);
                tex.name = url;
                tex.data = b;
                return tex;
            }
        }

        private static int ReadInt(byte[] b, int at)
        {
            return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
        }
    }
}
