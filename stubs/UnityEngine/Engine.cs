// Stand-in only (not Unity API): the host part of the player. It resets the engine, steps frames,
// sets input, registers scenes and Resources entries, sends pause/resume, and records what the
// game handed to the platform (URLs, Quit, sounds, Android calls). Also Unity's Time, Debug and
// the coroutine yield instructions, which the frame loop drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> s_objects = new List<GameObject>();
        internal static List<Behaviour> s_behaviours = new List<Behaviour>();
        internal static List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static List<Invocation> s_invokes = new List<Invocation>();
        internal static List<KeyValuePair<float, Object>> s_destroyQueue = new List<KeyValuePair<float, Object>>();
        internal static Dictionary<string, Object> s_resources = new Dictionary<string, Object>();
        internal static Dictionary<string, KeyValuePair<int, Action>> s_scenes = new Dictionary<string, KeyValuePair<int, Action>>();
        internal static List<AsyncOperation> s_loads = new List<AsyncOperation>();
        internal static int s_defer;

        /// <summary>Builds a missing Resources entry on request (path, type), or returns null.</summary>
        public static Func<string, Type, Object> ResourceFallback;
        public static bool PointerOverUI;
        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool QuitCalled;
        /// <summary>Names of the clips that any AudioSource started, in order.</summary>
        public static readonly List<string> Played = new List<string>();
        /// <summary>Every Call made on the Android activity: method name and arguments.</summary>
        public static readonly List<KeyValuePair<string, object[]>> AndroidCalls = new List<KeyValuePair<string, object[]>>();
        public static readonly List<string> Logs = new List<string>();
        /// <summary>The first exception thrown by a game script since the last reset.</summary>
        public static Exception Error;

        internal class Invocation { public MonoBehaviour owner; public string method; public float time; }

        internal static IEnumerable<GameObject> SceneObjects() { return s_objects.Where(g => !g.m_asset).ToList(); }

        internal static void Fail(Exception e)
        {
            if (Error == null) Error = e;
            Debug.Log(e.ToString());
        }

        public static void Reset()
        {
            foreach (var go in s_objects)
            {
                go.m_alive = false;
                foreach (var c in go.m_components) c.m_alive = false;
            }
            s_objects.Clear(); s_behaviours.Clear(); s_coroutines.Clear(); s_invokes.Clear(); s_destroyQueue.Clear();
            s_resources.Clear(); s_scenes.Clear(); s_loads.Clear(); s_defer = 0;
            OpenedUrls.Clear(); Played.Clear(); AndroidCalls.Clear(); Logs.Clear();
            ResourceFallback = null; PointerOverUI = false; QuitCalled = false; Error = null;
            Time.time = 0; Time.frameCount = 0; Time.deltaTime = 0;
            Input.Reset();
            PlayerPrefs.DeleteAll();
            AudioListener.volume = 1;
            Application.platform = RuntimePlatform.Android;
            Screen.SetResolution(1024, 768, true);
            SceneManagement.SceneManager.s_active = new SceneManagement.Scene();
            RenderTexture.active = null;
        }

        /// <summary>Objects made inside this scope wake (Awake, OnEnable) together when it ends, as a loaded scene does.</summary>
        public static IDisposable Deferred()
        {
            s_defer++;
            return new Scope();
        }
        class Scope : IDisposable
        {
            public void Dispose()
            {
                if (--s_defer > 0) return;
                foreach (var go in SceneObjects())
                    if (go.activeInHierarchy)
                        foreach (var b in go.m_components.OfType<Behaviour>().ToList())
                            if (!b.m_awake && b.m_alive && go.activeInHierarchy) b.Wake();
            }
        }

        /// <summary>Registers a Resources entry; a GameObject becomes a prefab asset (never in the scene).</summary>
        public static void RegisterResource(string path, Object asset)
        {
            var go = asset as GameObject;
            if (go) MakePrefab(go);
            s_resources[path] = asset;
        }
        public static GameObject MakePrefab(GameObject go)
        {
            foreach (var t in go.GetComponentsInChildren<Transform>(true)) t.gameObject.m_asset = true;
            return go;
        }

        public static void RegisterScene(string name, int buildIndex, Action build) { s_scenes[name] = new KeyValuePair<int, Action>(buildIndex, build); }

        /// <summary>Loads a registered scene now, as the player does at launch.</summary>
        public static void LoadScene(string name)
        {
            foreach (var go in SceneObjects().Where(g => g.transform.parent == null && !g.m_keep)) if (go.m_alive) go.DestroyNow();
            var scene = s_scenes[name];
            SceneManagement.SceneManager.s_active = new SceneManagement.Scene { name = name, buildIndex = scene.Key };
            using (Deferred()) scene.Value();
        }

        public static void SetMouse(Vector2 position, bool down)
        {
            Input.s_mousePosition = position;
            Input.s_down = down;
        }

        /// <summary>Sends OnApplicationPause(paused) to every active script.</summary>
        public static void SendPause(bool paused)
        {
            foreach (var b in s_behaviours.ToList())
                if (b.m_alive && b.gameObject.activeInHierarchy) b.Send("OnApplicationPause", paused);
        }

        public static void Step(float dt = 1f / 60)
        {
            Time.deltaTime = dt;
            Time.time += dt;
            Time.frameCount++;
            Input.NextFrame();

            foreach (var op in s_loads.ToList()) op.Advance();

            for (bool started = true; started;)
            {
                started = false;
                foreach (var b in s_behaviours.ToList())
                    if (!b.m_started && b.m_alive && b.enabled && b.gameObject.activeInHierarchy)
                    {
                        b.m_started = true;
                        started = true;
                        b.Send("Start");
                    }
            }
            // Each frame sends only Start and Update to scripts. Unity's player also calls
            // FixedUpdate and LateUpdate, and Step sends neither.
            foreach (var b in s_behaviours.ToList())
                if (b.m_started && b.m_alive && b.enabled && b.gameObject.activeInHierarchy) b.Send("Update");
            foreach (var b in s_behaviours.ToList())
                if (b.m_alive && b.gameObject.activeInHierarchy) b.Tick(dt);

            foreach (var inv in s_invokes.Where(i => i.time <= Time.time + 1e-5f).ToList())
            {
                s_invokes.Remove(inv);
                if (inv.owner) inv.owner.Send(inv.method);
            }
            foreach (var co in s_coroutines.ToList()) if (!co.m_endOfFrame && co.m_frame != Time.frameCount) co.Step();
            foreach (var co in s_coroutines.ToList()) if (co.m_endOfFrame) co.Step();

            foreach (var d in s_destroyQueue.Where(d => d.Key <= Time.time + 1e-5f).ToList())
            {
                s_destroyQueue.Remove(d);
                Object.DestroyImmediate(d.Value);
            }
            s_behaviours.RemoveAll(b => !b.m_alive);
        }

        /// <summary>Steps frames of dt until the given game time has passed.</summary>
        public static void Run(float seconds, float dt = 1f / 60)
        {
            for (float end = Time.time + seconds - 1e-4f; Time.time < end;) Step(dt);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Time.time moves forward only by the dt passed to Engine.Step, not with real frame time
        /// as in Unity, so game time stands still between Step calls.
        /// </summary>
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        /// <summary>
        /// The message is only added to Engine.Logs as a string and is printed nowhere, unlike
        /// Unity, which writes it to the console and the player log.
        /// </summary>
        public static void Log(object message) { Engine.Logs.Add(message + ""); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>
    /// Unlike Unity's CustomYieldInstruction, this one does not implement IEnumerator; a coroutine
    /// here reads keepWaiting directly.
    /// </summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool m_done, m_endOfFrame;
        internal int m_frame = -1;
        object m_wait;
        float m_until;

        internal void Stop()
        {
            m_done = true;
            Engine.s_coroutines.Remove(this);
        }

        bool Waiting()
        {
            if (m_wait is Coroutine) return !((Coroutine)m_wait).m_done;
            if (m_wait is AsyncOperation) return !((AsyncOperation)m_wait).isDone;
            if (m_wait is CustomYieldInstruction) return ((CustomYieldInstruction)m_wait).keepWaiting;
            if (m_wait is WaitForSeconds) return Time.time + 1e-5f < m_until;
            return false;
        }

        // Resumes the routine when what it waits for is over; called once a frame.
        internal void Step()
        {
            if (m_done) return;
            if (!owner || !owner.gameObject.activeInHierarchy) { Stop(); return; }
            if (Waiting()) return;
            m_frame = Time.frameCount;
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Engine.Fail(e); Stop(); return; }
            if (!more) { Stop(); return; }
            m_wait = routine.Current;
            m_endOfFrame = m_wait is WaitForEndOfFrame;
            if (m_wait is WaitForSeconds) m_until = Time.time + ((WaitForSeconds)m_wait).m_Seconds;
            if (m_wait is IEnumerator) m_wait = owner.StartCoroutine((IEnumerator)m_wait);
        }
    }
}
