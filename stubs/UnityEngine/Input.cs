// Stand-in for Unity's Screen, Input (mouse set by the host part; no touches), the orthographic
// Camera, and 2D physics point queries over the enabled colliders of active objects.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public struct Touch { public int fingerId; }

    public static class Input
    {
        internal static Vector3 s_mousePosition;
        internal static bool s_down, s_held, s_pressed, s_released;
        public static bool multiTouchEnabled { get; set; }
        public static bool touchSupported { get { return false; } }
        /// <summary>
        /// No touch is ever reported: touchCount is always 0 and touchSupported always false,
        /// unlike Unity on a touchscreen.
        /// </summary>
        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { return new Touch(); }
        public static Vector3 mousePosition { get { return s_mousePosition; } }
        /// <summary>
        /// Only button 0 is tracked, so buttons 1 and 2 always read false, while Unity reports
        /// them.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && s_held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_pressed; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_released; }

        internal static void Reset() { s_mousePosition = Vector3.zero; s_down = s_held = s_pressed = s_released = false; }
        internal static void NextFrame()
        {
            s_pressed = s_down && !s_held;
            s_released = !s_down && s_held;
            s_held = s_down;
        }
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// Unity's default orthographic size is 5; this stub starts at 3.84.
        /// </summary>
        public float orthographicSize = 3.84f;

        public static Camera main
        {
            get
            {
                // The Camera's own enabled flag is not checked here, while Unity's Camera.main
                // considers only enabled cameras.
                foreach (var go in Engine.SceneObjects())
                    if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() != null) return go.GetComponent<Camera>();
                return null;
            }
        }

        float UnitsPerPixel { get { return 2 * orthographicSize / Screen.height; } }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }
    }

    public abstract class Collider2D : Behaviour
    {
        internal abstract Vector2[] LocalCorners();
        public virtual bool OverlapPoint(Vector2 point)
        {
            var pts = LocalCorners();
            Vector2 p = transform.InverseTransformPoint(point);
            bool inside = false;
            for (int i = 0, j = pts.Length - 1; i < pts.Length; j = i++)
                if ((pts[i].y > p.y) != (pts[j].y > p.y) && p.x < (pts[j].x - pts[i].x) * (p.y - pts[i].y) / (pts[j].y - pts[i].y) + pts[i].x)
                    inside = !inside;
            return inside;
        }
        public Bounds bounds
        {
            get
            {
                var w = LocalCorners().Select(c => (Vector2)transform.TransformPoint(c)).ToList();
                Vector2 min = new Vector2(w.Min(v => v.x), w.Min(v => v.y)), max = new Vector2(w.Max(v => v.x), w.Max(v => v.y));
                return new Bounds((min + max) / 2, max - min);
            }
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2[] LocalCorners()
        {
            Vector2 h = size / 2;
            return new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), h, new Vector2(-h.x, h.y) };
        }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
        internal override Vector2[] LocalCorners() { return points; }
    }

    public static class Physics2D
    {
        public static Collider2D[] OverlapPointAll(Vector2 point)
        {
            var hits = new List<Collider2D>();
            foreach (var go in Engine.SceneObjects())
                if (go.activeInHierarchy)
                    hits.AddRange(go.GetComponents<Collider2D>().Where(c => c.enabled && c.OverlapPoint(point)));
            return hits.ToArray();
        }
        public static Collider2D OverlapPoint(Vector2 point) { return OverlapPointAll(point).FirstOrDefault(); }
    }
}
