// Engine stand-in (not Unity): objects, game objects, components and the lifecycle messages,
// called by reflection as Unity calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Models Unity's object model for running game code outside the engine. A GameObject keeps its
    /// components in a list with its Transform first. Destroy queues work for Engine, and
    /// DestroyImmediate tears objects down at once. Instantiate deep-copies a tree through Cloner.
    /// Lifecycle messages, SendMessage and coroutines are found by reflection and run here, while
    /// Engine drives the timing.
    /// </summary>
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string _name = "";

        public virtual string name { get => _name; set => _name = value; }

        /// <summary>
        /// The runtime identity hash used here can be equal for two live objects, whereas Unity
        /// gives each live object its own instance ID.
        /// </summary>
        public int GetInstanceID() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && destroyed;
        public override int GetHashCode() => GetInstanceID();
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            Engine.pendingDestroys.Add((obj, Time.time + t));
        }

        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        // as in Unity, an asset (what Resources.Load gives) is not destroyed unless that is allowed: an error is logged and it stays
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!obj) return;
            if (!allowDestroyingAssets && Engine.IsAsset(obj)) { Debug.LogError("DestroyImmediate refused for the asset " + obj.name); return; }
            // A Transform falls to the last branch and is only flagged destroyed while its game
            // object stays. Unity instead logs an error and keeps the Transform.
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Component c && !(c is Transform)) c.gameObject.RemoveComponent(c);
            else obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, true);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false);
        public static Object Instantiate(Object original) => Clone(original, null, true);

        static Object Clone(Object original, Transform parent, bool worldStays)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) return original.CloneAsset();
            var map = new Dictionary<object, object>();
            GameObject copy = Cloner.CloneTree(srcGo, map);
            copy.name = srcGo.name + "(Clone)";
            Transform ct = copy.transform, st = srcGo.transform;
            if (parent != null) ct.SetParent(parent, false);
            else if (worldStays && st.parent != null) { ct.localPosition = st.position; ct.localRotation = st.rotation; ct.localScale = st.lossyScale; }
            if (parent == null) Engine.AddRoot(copy);
            copy.Activation(false, copy.activeInHierarchy);
            return original is GameObject ? copy : (Object)map[original];
        }

        // non-GameObject assets (materials, textures): a plain copy
        internal virtual Object CloneAsset() => (Object)MemberwiseClone();

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in Engine.AllObjects())
                foreach (var c in go.components)
                    if (c is T t && go.activeInHierarchy) return t;
            return null;
        }

        /// <summary>
        /// Only components are scanned, so asking for GameObject itself gives an empty array here
        /// (and null from FindObjectOfType). Unity returns the active game objects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var l = new List<T>();
            foreach (var go in Engine.AllObjects())
                if (go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (c is T t) l.Add(t);
            return l.ToArray();
        }
    }

    // Unity-like deep copy of a GameObject tree: serialized fields are copied and references
    // into the copied tree point at the copies.
    internal static class Cloner
    {
        internal static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var pairs = new List<(Component, Component)>();
            GameObject root = Make(src, map, pairs);
            foreach (var (s, d) in pairs) CopyFields(s, d, s.GetType(), map);
            return root;
        }

        static GameObject Make(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src, true);
            map[src] = go;
            foreach (var c in src.components)
            {
                Component d = c is Transform ? go.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform)) { d.gameObject = go; go.components.Add(d); }
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (Transform child in src.transform)
            {
                GameObject cg = Make(child.gameObject, map, pairs);
                cg.transform.parent_ = go.transform;
                go.transform.children.Add(cg.transform);
            }
            return go;
        }

        static readonly Assembly engine = typeof(Object).Assembly;

        static void CopyFields(object s, object d, Type t, Dictionary<object, object> map)
        {
            for (; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == engine;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!Serializable(f.FieldType, engineType)) continue;
                    f.SetValue(d, CopyValue(f.GetValue(s), map, engineType));
                }
            }
        }

        static bool Serializable(Type t, bool engineType)
        {
            if (engineType) return !typeof(Delegate).IsAssignableFrom(t);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Serializable(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0], false);
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Assembly == engine) return true;
            return t.IsSerializable && !t.IsGenericType;
        }

        static object CopyValue(object v, Dictionary<object, object> map, bool engineType)
        {
            // A null field of a plain serializable class stays null in the copy. Unity's
            // serializer has no null for such classes, so its clone gets a new default instance.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, engineType), i);
                return na;
            }
            if (v is IList l && t.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in l) nl.Add(CopyValue(e, map, engineType));
                return nl;
            }
            if (v is Events.UnityEventBase ev) return ev.CloneRemapped(map);
            if (t.IsValueType) return v;
            if (t.Assembly == engine && !t.IsSerializable) return v;
            var copy = Activator.CreateInstance(t, true);
            CopyFields(v, copy, t, map);
            return copy;
        }
    }

    public class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelf_ = true;
        [NonSerialized] internal bool dontDestroyOnLoad;
        [NonSerialized] internal bool isAsset, inRoots;

        /// <summary>
        /// Any string is accepted as a tag here. Unity rejects, with an error, a tag that is not
        /// defined in the project.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            isAsset = Engine.buildingAssets;
            if (!isAsset) Engine.AddRoot(this);
        }
        public GameObject(string name, params Type[] types) : this(name)
        {
            foreach (var t in types) AddComponent(t);
        }
        // a copy made by Instantiate: not in the scene yet
        internal GameObject(GameObject src, bool clone)
        {
            name = src.name;
            tag = src.tag;
            layer = src.layer;
            activeSelf_ = src.activeSelf_;
            var t = (Transform)Activator.CreateInstance(src.transform.GetType(), true);
            t.gameObject = this;
            components.Add(t);
        }

        public GameObject gameObject => this;
        public Transform transform => (Transform)components[0];
        public bool activeSelf => activeSelf_;
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (Transform t = transform; t != null; t = t.parent_)
                {
                    if (!t.gameObject.activeSelf_) return false;
                    if (t.parent_ == null) return t.gameObject.inRoots;
                }
                return false;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelf_ == value || destroyed) return;
            bool was = activeInHierarchy;
            activeSelf_ = value;
            Activation(was, activeInHierarchy);
        }

        // runs Awake/OnEnable or OnDisable over the subtree when its active state in the hierarchy changed
        internal void Activation(bool was, bool now)
        {
            if (was == now) return;
            if (now) Activate(); else Deactivate();
        }

        void Activate()
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    if (!mb.awoken) { mb.awoken = true; mb.SendLifecycle("Awake"); }
                    if (mb.enabled_ && !mb.onEnableCalled && activeInHierarchy) { mb.onEnableCalled = true; mb.SendLifecycle("OnEnable"); }
                }
            foreach (var child in transform.children.ToArray())
                if (child.gameObject.activeSelf_ && activeInHierarchy) child.gameObject.Activate();
        }

        void Deactivate()
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && mb.onEnableCalled)
                {
                    mb.onEnableCalled = false;
                    mb.StopAllCoroutines();
                    mb.SendLifecycle("OnDisable");
                }
            foreach (var child in transform.children.ToArray())
                if (child.gameObject.activeSelf_) child.gameObject.Deactivate();
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            if (activeInHierarchy) Deactivate();
            DestroyTree();
            var p = transform.parent_;
            if (p != null) p.children.Remove(transform); else Engine.RemoveRoot(this);
            transform.parent_ = null;
        }

        void DestroyTree()
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) mb.SendLifecycle("OnDestroy");
            foreach (var child in transform.children.ToArray()) child.gameObject.DestroyTree();
            foreach (var c in components) c.destroyed = true;
            destroyed = true;
        }

        internal void RemoveComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.onEnableCalled) { mb.onEnableCalled = false; mb.SendLifecycle("OnDisable"); }
                if (mb.awoken) mb.SendLifecycle("OnDestroy");
            }
            c.destroyed = true;
            components.Remove(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform)) return ToRectTransform();
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb && activeInHierarchy)
            {
                mb.awoken = true;
                mb.SendLifecycle("Awake");
                if (mb.enabled_ && !mb.destroyed) { mb.onEnableCalled = true; mb.SendLifecycle("OnEnable"); }
            }
            return c;
        }

        // as in Unity, a RectTransform takes the place of the plain Transform
        RectTransform ToRectTransform()
        {
            if (transform is RectTransform r) return r;
            Transform old = transform;
            var rt = new RectTransform { gameObject = this, parent_ = old.parent_, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
            rt.children.AddRange(old.children);
            foreach (var child in rt.children) child.parent_ = rt;
            if (old.parent_ != null) old.parent_.children[old.parent_.children.IndexOf(old)] = rt;
            components[0] = rt;
            old.destroyed = true;
            return rt;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            foreach (var c in components) if (c is T t && !c.destroyed) l.Add(t);
            return l.ToArray();
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            Collect(this, l, includeInactive);
            return l.ToArray();
        }
        static void Collect<T>(GameObject go, List<T> l, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go.components) if (c is T t && !c.destroyed) l.Add(t);
            foreach (var child in go.transform.children) Collect(child.gameObject, l, includeInactive);
        }
        public T GetComponentInParent<T>()
        {
            // Inactive game objects are searched too in this stub. Unity's GetComponentInParent by
            // default skips components on inactive objects.
            for (Transform t = transform; t != null; t = t.parent_)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public void SendMessageUpwards(string methodName, object value = null)
        {
            // When no behaviour has a matching method, nothing is reported here. Unity's default
            // option requires a receiver and logs an error.
            for (Transform t = transform; t != null; t = t.parent_)
                foreach (var c in t.gameObject.components.ToArray())
                    if (c is MonoBehaviour mb) mb.SendMessageTo(methodName, value);
        }

        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (var go in rooted ? new List<GameObject>(Engine.roots) : Engine.AllObjects())
            {
                if (go.name != first) continue;
                Transform t = slash < 0 ? go.transform : go.transform.Find(path.Substring(slash + 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in Engine.AllObjects()) if (go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] GameObject go;
        public GameObject gameObject { get => go; internal set => go = value; }
        public Transform transform => go.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public void SendMessageUpwards(string methodName, object value = null) => go.SendMessageUpwards(methodName, value);
    }

    public class Behaviour : Component
    {
        internal bool enabled_ = true;
        public bool enabled
        {
            get => enabled_;
            set
            {
                if (enabled_ == value) return;
                enabled_ = value;
                if (this is MonoBehaviour mb && mb.awoken && gameObject.activeInHierarchy)
                {
                    if (value && !mb.onEnableCalled) { mb.onEnableCalled = true; mb.SendLifecycle("OnEnable"); }
                    else if (!value && mb.onEnableCalled) { mb.onEnableCalled = false; mb.SendLifecycle("OnDisable"); }
                }
            }
        }
        public bool isActiveAndEnabled => enabled_ && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, onEnableCalled, started;
        [NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsAbstract) { m = mi; if (mi.GetParameters().Length == 0) break; }
            return methods[(type, name)] = m;
        }

        internal void SendLifecycle(string message)
        {
            var m = FindMethod(GetType(), message);
            if (m == null || m.GetParameters().Length != 0) return;
            object r = Engine.Call(m, this, null);
            // Any lifecycle message that returns an enumerator, Awake and OnEnable included, is
            // run as a coroutine here. Unity reports a script error for an Awake or OnEnable
            // coroutine.
            if (r is IEnumerator e) StartCoroutine(e);
        }

        internal void SendMessageTo(string name, object value)
        {
            var m = FindMethod(GetType(), name);
            if (m == null) return;
            Engine.Call(m, this, m.GetParameters().Length == 1 ? new[] { value } : null);
        }

        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Invocation { target = this, method = methodName, due = Time.time + time, rate = -1 });
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.invokes.Add(new Engine.Invocation { target = this, method = methodName, due = Time.time + time, rate = repeatRate });
        public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.target == this);
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.target == this && i.method == methodName);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // The routine is started even when the game object is inactive. Unity refuses with an
            // error and returns null in that case.
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }
        public void StopCoroutine(Coroutine co) { if (co != null) { co.done = true; coroutines.Remove(co); } }
        public void StopCoroutine(IEnumerator routine) => coroutines.RemoveAll(c => c.Holds(routine) && (c.done = true));
        public void StopAllCoroutines() { foreach (var c in coroutines) c.done = true; coroutines.Clear(); }

        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }
    public class WaitForEndOfFrame : YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, atEndOfFrame;
        float resumeAt;
        Coroutine waitingFor;
        AsyncOperation waitingOp;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
        internal bool Holds(IEnumerator e) => stack.Contains(e);
        internal bool Ready(bool endOfFrame) =>
            !done && atEndOfFrame == endOfFrame && Time.time >= resumeAt && (waitingFor == null || waitingFor.done) && (waitingOp == null || waitingOp.isDone);

        // runs until the next yield
        internal void Step()
        {
            atEndOfFrame = false; waitingFor = null; waitingOp = null; resumeAt = 0;
            while (!done)
            {
                if (!owner || stack.Count == 0) { Finish(); return; }
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Engine.errors.Add(e); Debug.LogException(e); Finish(); return; }
                if (!more) { stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                else if (y is WaitForEndOfFrame) atEndOfFrame = true;
                else if (y is Coroutine c) waitingFor = c;
                else if (y is AsyncOperation op) waitingOp = op;
                resumeAt = Math.Max(resumeAt, Time.time + 1e-6f);
                return;
            }
        }

        void Finish() { done = true; owner.coroutines.Remove(this); }
    }
}
