// Stand-in for the engine's object model (objects, game objects, components, transforms,
// activation, messages and frames), written for this project; not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string m_Name = string.Empty;
        internal bool destroyed;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        /// <summary>
        /// Compares references only, so a destroyed object is not Equals(null) here, unlike Unity,
        /// where Equals treats a destroyed object as null the same way == does.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// Uses the short type name, as in "Cube (GameObject)", where Unity uses the full name, as
        /// in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static Object Instantiate(Object original)
        {
            if (original is GameObject go) return Serializer.CloneTree(go, null);
            if (original is Component c) return Serializer.CloneTree(c.gameObject, c);
            // A null original reaches here and fails with a NullReferenceException from GetType,
            // whereas Unity throws an ArgumentException for a null original.
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            Serializer.CopyFields(original, copy, new Dictionary<Object, Object>());
            copy.name = original.name + "(Clone)";
            return copy;
        }
        public static void Destroy(Object obj) { if (!IsNull(obj)) Host.pendingDestroy.Add(obj); }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) obj.DestroyNow(); }
        internal virtual void DestroyNow() { destroyed = true; }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in Host.gameObjects.ToArray())
                if (go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (c is T t) return t;
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        bool m_Active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool active)
        {
            this.name = name;
            m_Active = active;
            var t = new Transform();
            t.m_GameObject = this;
            components.Add(t);
            Host.gameObjects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_Active; } }
        public bool activeInHierarchy
        {
            get { return m_Active && !destroyed && (transform.m_Parent == null || transform.m_Parent.gameObject.activeInHierarchy); }
        }
        internal void SetActiveRaw(bool value) { m_Active = value; }
        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            m_Active = value;
            Host.Refresh(this);
        }
        /// <summary>Calls the named method, private ones too, on each behaviour of this object.</summary>
        public void SendMessage(string methodName)
        {
            bool received = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour b && !b.destroyed) received |= Host.Send(b, methodName);
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            // Unlike Unity's AddComponent, this adds no components that the type names in
            // RequireComponent.
            var c = AddComponentRaw(type);
            Host.Refresh(this);
            return c;
        }
        internal Component AddComponentRaw(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            if (c is Transform nt)
            {
                var old = transform;
                nt.TakeOver(old);
                components[0] = nt;
                old.destroyed = true;
                return nt;
            }
            Serializer.FillDefaults(c, 0);
            components.Add(c);
            if (c is MonoBehaviour mb) Host.behaviours.Add(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (!c.destroyed && c is T t) return t;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponentInChildren<T>()
        {
            var all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go.components)
                if (!c.destroyed && c is T t) list.Add(t);
            foreach (var child in go.transform.m_Children.ToArray())
                Collect(child.gameObject, includeInactive, list);
        }
        public T GetComponentInParent<T>()
        {
            // Walks parents whether or not they are active, whereas Unity's GetComponentInParent
            // without an includeInactive argument returns only components on active game objects.
            for (var t = transform; t != null; t = t.m_Parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            Host.Deactivate(this);
            var t = transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            t.m_Parent = null;
            MarkDestroyed(this);
        }
        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            Host.gameObjects.Remove(go);
            foreach (var c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb) Host.behaviours.Remove(mb);
            }
            foreach (var child in go.transform.m_Children.ToArray()) MarkDestroyed(child.gameObject);
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }
        public override string name
        {
            get { return m_GameObject == null ? base.name : m_GameObject.name; }
            set { if (m_GameObject == null) base.name = value; else m_GameObject.name = value; }
        }
        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

        internal override void DestroyNow()
        {
            // Destroying a Transform is silently ignored here, whereas Unity logs an error for it.
            if (destroyed || this is Transform) return;
            if (this is MonoBehaviour mb)
            {
                if (mb.signalled) { mb.signalled = false; Host.Send(mb, "OnDisable"); }
                if (mb.awoken) Host.Send(mb, "OnDestroy");
                Host.behaviours.Remove(mb);
            }
            m_GameObject.components.Remove(this);
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set { if (m_Enabled == value) return; m_Enabled = value; Host.Refresh(gameObject); }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, signalled, started;
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Starts even when the game object is inactive, whereas Unity refuses to start it and
            // logs an error.
            Host.Step(this, routine);
            return new Coroutine();
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        /// <summary>
        /// Neither Awake nor OnEnable is sent to the new instance here, unlike Unity, which calls
        /// both when it creates a ScriptableObject.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Serializer.FillDefaults(so, 0);
            return so;
        }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class Transform : Component
    {
        internal Transform m_Parent;
        internal List<Transform> m_Children = new List<Transform>();
        Vector3 m_LocalPosition;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = Vector3.one;

        internal void TakeOver(Transform old)
        {
            m_Parent = old.m_Parent;
            m_Children = old.m_Children;
            foreach (var c in m_Children) c.m_Parent = this;
            if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(old)] = this;
            CopyPose(old);
        }
        internal virtual void CopyPose(Transform old)
        {
            m_LocalPosition = old.m_LocalPosition;
            m_LocalRotation = old.m_LocalRotation;
            m_LocalScale = old.m_LocalScale;
        }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var m = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
                return m_Parent == null ? m : m_Parent.localToWorldMatrix * m;
            }
        }
        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }
        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.localToWorldMatrix.MultiplyPoint3x4(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.worldToLocalMatrix.MultiplyPoint3x4(value); }
        }
        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }
        public Vector3 lossyScale
        {
            get
            {
                // Multiplies scales axis by axis and ignores rotation, so under a rotated,
                // unevenly scaled parent this differs from Unity's lossyScale, which is taken from
                // the world matrix.
                var s = m_Parent == null ? Vector3.one : m_Parent.lossyScale;
                return new Vector3(s.x * m_LocalScale.x, s.y * m_LocalScale.y, s.z * m_LocalScale.z);
            }
        }

        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent)) return;
            var pos = position;
            var rot = rotation;
            var scale = lossyScale;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Host.Refresh(gameObject);
        }
        static float Div(float a, float b) { return b == 0 ? a : a / b; }
        internal void AttachRaw(Transform p)
        {
            m_Parent = p;
            p.m_Children.Add(this);
        }

        public int childCount { get { return m_Children.Count; } }
        public Transform GetChild(int index) { return m_Children[index]; }
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.m_Children.Find(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string path) { return Find(path); }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        internal override void CopyPose(Transform old)
        {
            base.CopyPose(old);
            if (old is RectTransform r)
            {
                anchorMin = r.anchorMin; anchorMax = r.anchorMax; sizeDelta = r.sizeDelta; pivot = r.pivot;
            }
        }
        /// <summary>
        /// Size comes from sizeDelta alone, unlike Unity, where stretched anchors add the parent's
        /// size; for example, sizeDelta (100,100) and pivot (0.5,0.5) always give the rect
        /// (-50,-50,100,100), whatever the anchors are.
        /// </summary>
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
        public void GetLocalCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin, 0);
            corners[1] = new Vector3(r.xMin, r.yMax, 0);
            corners[2] = new Vector3(r.xMax, r.yMax, 0);
            corners[3] = new Vector3(r.xMax, r.yMin, 0);
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            var m = localToWorldMatrix;
            for (int i = 0; i < 4; i++) corners[i] = m.MultiplyPoint3x4(corners[i]);
        }
    }

    /// <summary>
    /// The host's side of the stand-in: plays frames and keeps what the engine would keep.
    /// </summary>
    public static class Host
    {
        public static float FrameTime = 1f / 30f;
        /// <summary>Whether Debug messages are echoed to the console.</summary>
        public static bool EchoLog = true;
        internal static List<GameObject> gameObjects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Object> pendingDestroy = new List<Object>();
        static List<KeyValuePair<MonoBehaviour, IEnumerator>> nextFrame = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();
        static List<KeyValuePair<MonoBehaviour, IEnumerator>> endOfFrame = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();
        internal static List<Action> endOfFrameActions = new List<Action>();
        static Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();

        /// <summary>Plays one frame: Start where due, Update, coroutines, LateUpdate, end of frame.</summary>
        public static void Frame()
        {
            Time.Advance(FrameTime);
            var list = behaviours.ToArray();
            foreach (var b in list)
                if (!b.destroyed && b.signalled && !b.started) { b.started = true; Send(b, "Start"); }
            foreach (var b in list)
                if (!b.destroyed && b.signalled && b.started) Send(b, "Update");
            Resume(nextFrame);
            foreach (var b in list)
                if (!b.destroyed && b.signalled && b.started) Send(b, "LateUpdate");
            Resume(endOfFrame);
            var actions = endOfFrameActions.ToArray();
            endOfFrameActions.Clear();
            foreach (var a in actions) a();
            // Pending destroys run after end-of-frame coroutines and actions, whereas Unity
            // finishes delayed destruction before rendering, which is before WaitForEndOfFrame
            // resumes.
            var dead = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (var o in dead) Object.DestroyImmediate(o);
        }
        public static void Frames(int count) { for (int i = 0; i < count; i++) Frame(); }

        /// <summary>Forgets every object and the host-set device state, for a fresh scene.</summary>
        public static void Reset()
        {
            foreach (var go in gameObjects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            gameObjects.Clear(); behaviours.Clear(); pendingDestroy.Clear();
            nextFrame.Clear(); endOfFrame.Clear(); endOfFrameActions.Clear();
            Time.Reset(); Input.touches = new Touch[0];
        }

        static void Resume(List<KeyValuePair<MonoBehaviour, IEnumerator>> queue)
        {
            var items = queue.ToArray();
            queue.Clear();
            foreach (var kv in items)
                if (!kv.Key.destroyed && kv.Key.gameObject.activeInHierarchy) Step(kv.Key, kv.Value);
        }
        internal static void Step(MonoBehaviour b, IEnumerator routine)
        {
            try
            {
                if (!routine.MoveNext()) return;
            }
            catch (Exception e) { Debug.LogException(e); return; }
            var kv = new KeyValuePair<MonoBehaviour, IEnumerator>(b, routine);
            // Any other yielded value, such as a WaitForSeconds or a Coroutine, simply resumes
            // next frame here, whereas Unity waits until the time passes or the nested routine
            // ends.
            if (routine.Current is WaitForEndOfFrame) endOfFrame.Add(kv); else nextFrame.Add(kv);
        }

        internal static bool Send(MonoBehaviour b, string message)
        {
            var m = FindMessage(b.GetType(), message);
            if (m == null) return false;
            try { m.Invoke(b, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }
        static MethodInfo FindMessage(Type type, string message)
        {
            string key = type.FullName + ":" + message;
            MethodInfo m;
            if (messages.TryGetValue(key, out m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            messages[key] = m;
            return m;
        }

        /// <summary>Sends Awake, OnEnable and OnDisable to the behaviours under go whose state changed.</summary>
        internal static void Refresh(GameObject go)
        {
            if (go.destroyed) return;
            bool active = go.activeInHierarchy;
            foreach (var c in go.components.ToArray())
            {
                var b = c as MonoBehaviour;
                if (b == null || b.destroyed) continue;
                if (active && !b.awoken) { b.awoken = true; Send(b, "Awake"); }
                bool want = b.isActiveAndEnabled && !b.destroyed;
                if (want && !b.signalled) { b.signalled = true; Send(b, "OnEnable"); }
                else if (!want && b.signalled) { b.signalled = false; Send(b, "OnDisable"); }
            }
            foreach (var child in go.transform.m_Children.ToArray()) Refresh(child.gameObject);
        }
        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour b && b.signalled) { b.signalled = false; Send(b, "OnDisable"); }
            foreach (var child in go.transform.m_Children.ToArray()) Deactivate(child.gameObject);
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour b && b.awoken) Send(b, "OnDestroy");
        }
    }

    /// <summary>What the engine's serializer does for the scripts: defaults and copies.</summary>
    static class Serializer
    {
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        yield return f;
        }
        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly
                && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }
        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        internal static void FillDefaults(object o, int depth)
        {
            // Stops filling past depth 7, sooner than Unity's serializer, whose depth limit is 10.
            if (depth > 7) return;
            foreach (var f in Fields(o.GetType()))
            {
                if (f.GetValue(o) != null) continue;
                var ft = f.FieldType;
                if (ft == typeof(string)) f.SetValue(o, string.Empty);
                else if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                else if (IsList(ft)) f.SetValue(o, Activator.CreateInstance(ft));
                else if (IsSerializableClass(ft))
                {
                    var v = Activator.CreateInstance(ft, true);
                    FillDefaults(v, depth + 1);
                    f.SetValue(o, v);
                }
            }
        }

        static readonly object Skip = new object();
        static object Copy(object v, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object uo) { Object m; return map.TryGetValue(uo, out m) ? m : uo; }
            var vt = v.GetType();
            if (vt.IsValueType || v is string) return v;
            if (v is Events.UnityEventBase) return Activator.CreateInstance(vt, true);
            if (depth > 7) return Skip;
            if (v is Array a)
            {
                var na = Array.CreateInstance(vt.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    var e = Copy(a.GetValue(i), vt.GetElementType(), map, depth + 1);
                    if (e != Skip) na.SetValue(e, i);
                }
                return na;
            }
            if (IsList(vt))
            {
                var nl = (IList)Activator.CreateInstance(vt);
                foreach (var item in (IList)v)
                {
                    var e = Copy(item, vt.GetGenericArguments()[0], map, depth + 1);
                    nl.Add(e == Skip ? null : e);
                }
                return nl;
            }
            if (IsSerializableClass(vt))
            {
                var n = Activator.CreateInstance(vt, true);
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return Skip;
        }
        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (var f in Fields(from.GetType()))
            {
                var v = Copy(f.GetValue(from), f.FieldType, map, depth);
                if (v != Skip) f.SetValue(to, v);
            }
        }

        internal static Object CloneTree(GameObject original, Component wanted)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            var root = CloneObject(original, null, map, pairs);
            foreach (var kv in pairs) CopyFields(kv.Key, kv.Value, map);
            root.name = original.name + "(Clone)";
            root.SetActiveRaw(original.activeSelf);
            Host.Refresh(root);
            return wanted == null ? (Object)root : map[wanted];
        }
        static GameObject CloneObject(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name, parent != null && src.activeSelf);
            var st = src.transform;
            if (st is RectTransform) go.AddComponentRaw(typeof(RectTransform));
            go.transform.CopyPose(st);
            if (parent != null) go.transform.AttachRaw(parent);
            map[src] = go;
            map[st] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = go.AddComponentRaw(c.GetType());
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (var child in st.m_Children.ToArray())
                CloneObject(child.gameObject, go.transform, map, pairs);
            return go;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public readonly float height;
        public SpaceAttribute() { height = 8; }
        public SpaceAttribute(float height) { this.height = height; }
    }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
