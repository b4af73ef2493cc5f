// Stand-in for Unity's audio (no sound: sources keep their state and time), Application (OpenURL
// and Quit only recorded), PlayerPrefs (in memory), Resources (what the host part registered), WWW
// (local files), SceneManager, JsonUtility, and the Android bridge, which records every call on the
// activity and never answers: no ad completes and no payment succeeds by itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's audio, application, prefs, resource, web, scene, JSON and Android classes.
    /// Calls leave records in the static Engine lists instead of having effects, and scene loads
    /// wait in Engine until they are advanced.
    /// </summary>
    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return (float)samples / frequency; } }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }

    public static class AudioListener
    {
        public static float volume { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public float time;
        bool m_playing, m_paused;
        float m_oneShot;

        public bool isPlaying { get { return m_playing || m_oneShot > 0; } }
        // Play on a paused source resumes it where it was, as UnPause does.
        public void Play()
        {
            if (clip == null || !isActiveAndEnabled) return;
            if (!m_paused) time = 0;
            m_playing = true;
            m_paused = false;
            Engine.Played.Add(clip.name);
        }
        public void Pause() { m_paused |= m_playing; m_playing = false; }
        public void UnPause() { m_playing = clip != null; m_paused = false; }
        public void Stop() { m_playing = m_paused = false; time = 0; m_oneShot = 0; }
        public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1); }
        public void PlayOneShot(AudioClip c, float volumeScale)
        {
            if (c == null) { Debug.Log("PlayOneShot was called with a null AudioClip."); return; }
            m_oneShot = Math.Max(m_oneShot, c.length);
            Engine.Played.Add(c.name);
        }

        internal override void Tick(float dt)
        {
            m_oneShot = Math.Max(0, m_oneShot - dt);
            if (!m_playing) return;
            time += dt;
            if (time >= clip.length)
            {
                if (loop) time %= clip.length;
                else { time = 0; m_playing = false; }
            }
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

    public static class Application
    {
        public static RuntimePlatform platform { get; set; }
        public static int targetFrameRate { get; set; }
        public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Data"); } }
        /// <summary>
        /// Unlike Unity, whose folder stays the same between runs, this path is a temp folder named
        /// by the process id, so saved files do not outlive the process.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string p = Path.Combine(Path.GetTempPath(), "unity-standin-" + Environment.ProcessId);
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        public static void OpenURL(string url) { Engine.OpenedUrls.Add(url); }
        public static void Quit() { Engine.QuitCalled = true; }
    }

    /// <summary>
    /// Values live only in memory for the process, unlike Unity, which keeps them on disk between
    /// runs.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_prefs = new Dictionary<string, object>();
        static T Get<T>(string key, T d) { object v; return s_prefs.TryGetValue(key, out v) && v is T ? (T)v : d; }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { s_prefs[key] = value; }
        public static void DeleteAll() { s_prefs.Clear(); }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation = true;
        internal string m_scene;

        internal void Advance()
        {
            progress = 0.9f;
            if (!allowSceneActivation) return;
            Engine.s_loads.Remove(this);
            Engine.LoadScene(m_scene);
            progress = 1;
            isDone = true;
        }
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        public static Object Load(string path, Type type)
        {
            Object o;
            if (!Engine.s_resources.TryGetValue(path, out o) && Engine.ResourceFallback != null)
            {
                o = Engine.ResourceFallback(path, type);
                if (o) Engine.RegisterResource(path, o);
            }
            if (o is GameObject && typeof(Component).IsAssignableFrom(type)) return ((GameObject)o).GetComponent(type);
            return type.IsInstanceOfType(o) ? o : null;
        }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        /// <summary>
        /// Loads at once and returns a finished request, where Unity completes it over later
        /// frames.
        /// </summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return new ResourceRequest { asset = Load<T>(path), isDone = true, progress = 1 };
        }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1 }; }
    }

    /// <summary>Reads file:// URLs and plain paths at once; http is not fetched (no network).</summary>
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        public string url { get; private set; }
        public byte[] bytes { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return true; } }
        public override bool keepWaiting { get { return false; } }

        public WWW(string url)
        {
            this.url = url;
            string path = url.StartsWith("file://") ? url.Substring(7) : url;
            try { bytes = File.ReadAllBytes(path); }
            catch (Exception e) { error = e.Message; bytes = new byte[0]; }
        }
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2) { name = Path.GetFileName(url) };
                if (error == null) t.LoadImage(bytes);
                return t;
            }
        }
        public Texture2D textureNonReadable { get { return texture; } }
        public void Dispose() { }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// IncludeFields adds public fields, but System.Text.Json also writes and reads public
        /// properties, which Unity's JsonUtility skips.
        /// </summary>
        static readonly JsonSerializerOptions s_options = new JsonSerializerOptions { IncludeFields = true };
        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), s_options); }
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, s_options); }
    }

    public class AndroidJavaObject : IDisposable
    {
        public void Call(string methodName, params object[] args) { Engine.AndroidCalls.Add(new KeyValuePair<string, object[]>(methodName, args)); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        static readonly AndroidJavaObject s_activity = new AndroidJavaObject();
        public AndroidJavaClass(string className) { }
        /// <summary>
        /// Any field other than currentActivity gives null, and the class name is ignored, where
        /// Unity reads the Java field.
        /// </summary>
        public T GetStatic<T>(string fieldName) { return (T)(object)(fieldName == "currentActivity" ? s_activity : null); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        internal static Scene s_active;
        public static Scene GetActiveScene() { return s_active; }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation { m_scene = sceneName };
            Engine.s_loads.Add(op);
            return op;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode { Zero = 0, One = 1, SrcAlpha = 5, OneMinusSrcAlpha = 10 }
}
