// Stand-in for UnityEngine.Object, GameObject, Component, Behaviour and MonoBehaviour of the Unity 5
// player: object identity and destruction, the hierarchy's components, messages and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_alive = true;
        string m_name;
        public virtual string name { get { return m_name; } set { m_name = value; } }

        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || !o.m_alive; }
        /// <summary>
        /// Returns the bare name, where Unity's Object.ToString appends the type in parentheses.
        /// </summary>
        public override string ToString() { return name; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj)) Engine.s_destroyQueue.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            if (obj is Transform) { Debug.Log("Can't destroy Transform component"); return; }
            if (obj is GameObject) ((GameObject)obj).DestroyNow();
            else if (obj is Component) ((Component)obj).DestroyNow(true);
            else obj.m_alive = false;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
            if (go) go.transform.root.gameObject.m_keep = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static Object Instantiate(Object original)
        {
            // Only a GameObject or a Component can be cloned; any other Object fails this cast,
            // whereas Unity's Instantiate copies any Object.
            GameObject src = original is Component ? ((Component)original).gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            GameObject clone;
            using (Engine.Deferred())
            {
                clone = src.CloneTree(null, map);
                clone.name = src.name + "(Clone)";
                foreach (var pair in map.ToList()) if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            }
            return map[original];
        }

        static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != typeof(Component) && t != typeof(Object) && t != null; t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    // UnityEvent fields keep whatever the new instance was constructed with, while
                    // Unity copies their persistent listeners to the clone.
                    if (f.FieldType.Name.StartsWith("UnityEvent")) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            Object o = v as Object;
            if (!ReferenceEquals(o, null)) return map.TryGetValue(o, out Object c) ? c : o;
            if (v is Array && typeof(Object).IsAssignableFrom(v.GetType().GetElementType()))
            {
                var a = (Array)((Array)v).Clone();
                for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
                return a;
            }
            if (v is IList && v.GetType().IsGenericType)
            {
                var l = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in (IList)v) l.Add(Remap(e, map));
                return l;
            }
            // Anything else is shared, not copied: an array of non-Object elements or an instance
            // of a serializable class ends up referenced by both original and clone, whereas Unity
            // gives the clone its own copy.
            return v;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in Engine.SceneObjects())
                if (go.activeInHierarchy)
                    foreach (var c in go.m_components)
                        if (type.IsInstanceOfType(c) && c.m_alive) return c;
            return null;
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true, m_keep, m_asset;
        internal Transform m_transform;
        public string tag = "Untagged";

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components.Contains(typeof(RectTransform));
            m_transform = rect ? new RectTransform() : new Transform();
            Attach(m_transform);
            Engine.s_objects.Add(this);
            using (Engine.Deferred())
                foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform { get { return m_transform; } }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy
        {
            get { return m_alive && m_activeSelf && !m_asset && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            OnHierarchyActiveChanged(was);
        }

        // Sends Awake/OnEnable or OnDisable down the hierarchy when its active state changed.
        internal void OnHierarchyActiveChanged(bool was)
        {
            bool now = activeInHierarchy;
            if (was == now) return;
            foreach (var go in m_transform.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList())
            {
                if (!go.m_activeSelf) continue;
                foreach (var c in go.m_components.ToList())
                {
                    var b = c as Behaviour;
                    if (b == null) continue;
                    if (now) { if (Engine.s_defer == 0) b.Wake(); }
                    else
                    {
                        Engine.s_coroutines.RemoveAll(r => r.owner == b);
                        if (b.enabled && b.m_awake) b.Send("OnDisable");
                    }
                }
            }
        }

        internal void Attach(Component c)
        {
            c.m_gameObject = this;
            c.m_alive = true;
            m_components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null)
                {
                    if (r.m_Type0 == typeof(RectTransform)) ToRectTransform();
                    else AddComponent(r.m_Type0);
                }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            var b = c as Behaviour;
            if (b != null && activeInHierarchy && Engine.s_defer == 0) b.Wake();
            return c;
        }

        void ToRectTransform()
        {
            var old = m_transform;
            var rt = new RectTransform();
            rt.m_localPosition = old.m_localPosition; rt.m_localRotation = old.m_localRotation; rt.m_localScale = old.m_localScale;
            rt.m_parent = old.m_parent;
            rt.m_children = old.m_children;
            foreach (var ch in rt.m_children) ch.m_parent = rt;
            if (old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rt;
            m_components[m_components.IndexOf(old)] = rt;
            rt.m_gameObject = this;
            rt.m_alive = true;
            old.m_alive = false;
            m_transform = rt;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return m_components.FirstOrDefault(c => type.IsInstanceOfType(c) && c.m_alive); }
        public T[] GetComponents<T>() { return m_components.Where(c => c is T && c.m_alive).Cast<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            Collect(result, includeInactive, true);
            return result.ToArray();
        }
        void Collect<T>(List<T> result, bool includeInactive, bool top)
        {
            if (!includeInactive && !(top ? activeInHierarchy : m_activeSelf)) return;
            result.AddRange(GetComponents<T>());
            foreach (var ch in m_transform.m_children.ToList()) ch.gameObject.Collect(result, includeInactive, false);
        }
        public T GetComponentInParent<T>()
        {
            for (var t = m_transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split('/');
            foreach (var go in Engine.SceneObjects())
            {
                if (go.name != parts[0] || !go.activeInHierarchy || (name.StartsWith("/") && go.transform.parent != null)) continue;
                Transform t = parts.Length == 1 ? go.transform : go.transform.Find(string.Join("/", parts.Skip(1)));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.SceneObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            // Receivers are called even when this object is inactive, whereas Unity sends no
            // messages to inactive objects.
            foreach (var c in m_components.OfType<MonoBehaviour>().ToList())
                if (c.m_alive) received |= c.Send(methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.Log("SendMessage " + methodName + " has no receiver!");
        }

        internal GameObject CloneTree(Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(name) { tag = tag, m_activeSelf = m_activeSelf };
            map[this] = go;
            foreach (var c in m_components)
            {
                if (c is Transform)
                {
                    if (c is RectTransform) go.ToRectTransform();
                    map[c] = go.transform;
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (var ch in m_transform.m_children) ch.gameObject.CloneTree(go.transform, map);
            return go;
        }

        internal void DestroyNow()
        {
            foreach (var ch in m_transform.m_children.ToList()) ch.gameObject.DestroyNow();
            foreach (var c in m_components.ToList()) c.DestroyNow(false);
            if (m_transform.m_parent != null) m_transform.m_parent.m_children.Remove(m_transform);
            m_transform.m_alive = false;
            m_alive = false;
            Engine.s_objects.Remove(this);
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        public Component() { m_alive = false; }

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public override string name { get { return m_gameObject != null ? m_gameObject.name : base.name; } set { m_gameObject.name = value; } }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
        public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }

        internal virtual void DestroyNow(bool detach)
        {
            var b = this as Behaviour;
            if (b != null && b.m_awake)
            {
                if (b.enabled && m_gameObject.activeInHierarchy) b.Send("OnDisable");
                b.Send("OnDestroy");
            }
            Engine.s_coroutines.RemoveAll(r => r.owner == this);
            Engine.s_invokes.RemoveAll(r => r.owner == this);
            if (detach) m_gameObject.m_components.Remove(this);
            m_alive = false;
        }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        [NonSerialized] internal bool m_awake, m_started;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (m_awake && gameObject.activeInHierarchy) Send(value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled { get { return m_enabled && m_alive && gameObject.activeInHierarchy; } }

        internal void Wake()
        {
            if (!m_awake)
            {
                m_awake = true;
                Engine.s_behaviours.Add(this);
                Send("Awake");
            }
            if (m_enabled && m_alive) Send("OnEnable");
        }

        // Calls a message method by name on the most derived type that declares it, public or private.
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> s_methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();
        internal virtual void Tick(float dt) { }
        internal bool Send(string method, object arg = null)
        {
            var key = new KeyValuePair<Type, string>(GetType(), method);
            MethodInfo[] found;
            if (!s_methods.TryGetValue(key, out found))
            {
                found = new MethodInfo[0];
                for (Type t = GetType(); t != null && t != typeof(Behaviour) && found.Length == 0; t = t.BaseType)
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == method).ToArray();
                s_methods[key] = found;
            }
            foreach (var m in found)
                {
                    var ps = m.GetParameters();
                    if (ps.Length > 1 || (ps.Length == 1 && arg != null && !ps[0].ParameterType.IsInstanceOfType(arg))) continue;
                    object r;
                    try { r = m.Invoke(this, ps.Length == 0 ? null : new[] { arg }); }
                    catch (TargetInvocationException e) { Engine.Fail(e.InnerException); return true; }
                    if (r is IEnumerator && this is MonoBehaviour) ((MonoBehaviour)this).StartCoroutine((IEnumerator)r);
                    return true;
                }
            return false;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this, routine = routine };
            Engine.s_coroutines.Add(co);
            // On an inactive object this first Step stops the coroutine before it runs and logs
            // nothing, whereas Unity refuses to start it and logs an error.
            co.Step();
            return co;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in Engine.s_coroutines.Where(c => c.routine == routine).ToList()) c.Stop(); }

        /// <summary>
        /// If no method of that name can be called when the time comes, the call is dropped
        /// silently, while Unity logs that the method couldn't be called.
        /// </summary>
        public void Invoke(string methodName, float time) { Engine.s_invokes.Add(new Engine.Invocation { owner = this, method = methodName, time = Time.time + time }); }
        public void CancelInvoke() { Engine.s_invokes.RemoveAll(i => i.owner == this); }

        public static void print(object message) { Debug.Log(message); }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
}
