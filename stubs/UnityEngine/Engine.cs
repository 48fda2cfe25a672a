// Stand-in for the Unity engine, which is not here: objects, components, transforms, the life
// cycle of scripts, coroutines and the frame loop, with only what the game's scripts and the
// example host use. It renders nothing; the example host drives its frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps every game object in one registry list, runs the life cycle of scripts once per
    /// RunFrame call in a fixed order (Start, Update, due invokes, coroutines, LateUpdate,
    /// end-of-frame coroutines, due destroys, then a pending scene), and clones object trees by
    /// reflection so that references inside the copy point into the copy. A destroyed object
    /// compares equal to null, as in Unity.
    /// </summary>
    public class Object
    {
        [NonSerialized] internal bool isDestroyed;
        [NonSerialized] private string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.isDestroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && IsNull(this); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static void Destroy(Object obj, float t = 0f) { Engine.QueueDestroy(obj, t); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.Root.gameObject.keepOnLoad = true;
        }

        /// <summary>
        /// Unlike Unity, the rotation argument is ignored and the clone keeps the source's name
        /// without the "(Clone)" suffix.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject clone = Engine.Clone(source);
            clone.transform.localPosition = position;
            Engine.Wake(clone);
            if (original is GameObject) return (T)(Object)clone;
            return (T)(Object)clone.GetComponent(original.GetType());
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.LiveComponents().OfType<T>().ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool keepOnLoad, isPrefab;
        [NonSerialized] private bool active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Engine.objects.Add(this);
            foreach (Type t in components.Where(t => t != typeof(RectTransform))) AddComponent(t);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && !isDestroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        /// <summary>Active and in the scene: prefabs the host made stay out until instantiated.</summary>
        internal bool IsLive { get { return activeInHierarchy && !transform.Root.gameObject.isPrefab; } }

        internal Component Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
            return c;
        }

        internal void SetActiveSilently(bool value) { active = value; }

        /// <summary>
        /// OnEnable and OnDisable are never called in this stub, unlike Unity; turning an object on
        /// only runs Awake for scripts that have not had it yet.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
            if (value) Engine.Wake(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = Attach((Component)Activator.CreateInstance(type, true));
            Engine.Wake(this);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.isDestroyed);
        }

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default(T);
            Component own = GetComponent(typeof(T));
            if (own != null) return (T)(object)own;
            foreach (Transform child in transform)
            {
                T found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        /// <summary>
        /// Only a whole name matches here; Unity also accepts a path with slashes.
        /// </summary>
        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(g => g.name == name && g.IsLive);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = this, routine = routine };
            Engine.Step(c);
            return c;
        }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add(new Coroutine { owner = this, method = methodName, wakeTime = Time.time + time });
        }
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 position3;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        public Transform parent { get { return parentTransform; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
        internal Transform Root { get { return parentTransform == null ? this : parentTransform.Root; } }

        public virtual Vector3 localPosition { get { return position3; } set { position3 = value; } }

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        /// <summary>
        /// Rotation never enters the position maths in this stub: a child is offset by its parent's
        /// position and scale only, where Unity also turns it by the parent's rotation, and
        /// eulerAngles just sums the angles up the chain.
        /// </summary>
        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition); }
            set { localPosition = parentTransform == null ? value : Vector3.Unscale(value - parentTransform.position, parentTransform.lossyScale); }
        }

        public Vector3 eulerAngles
        {
            get
            {
                Vector3 e = parentTransform == null ? localEulerAngles : parentTransform.eulerAngles + localEulerAngles;
                return new Vector3(Mathf.Repeat(e.x, 360), Mathf.Repeat(e.y, 360), Mathf.Repeat(e.z, 360));
            }
        }

        public void Rotate(float x, float y, float z)
        {
            localEulerAngles = new Vector3(Mathf.Repeat(localEulerAngles.x + x, 360), Mathf.Repeat(localEulerAngles.y + y, 360), Mathf.Repeat(localEulerAngles.z + z, 360));
        }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position, scale = lossyScale;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
                localScale = newParent == null ? scale : Vector3.Unscale(scale, newParent.lossyScale);
            }
        }

        public void DetachChildren()
        {
            foreach (Transform child in children.ToList()) child.SetParent(null);
        }
    }

    /// <summary>A UI transform: a rectangle centred on its pivot, placed from its anchors in the parent's rectangle.</summary>
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;

        private Vector2 ParentSize
        {
            get
            {
                RectTransform p = parentTransform as RectTransform;
                return p == null ? Vector2.zero : new Vector2(p.rect.width, p.rect.height);
            }
        }

        private Vector2 AnchorPoint
        {
            get
            {
                Vector2 size = ParentSize;
                return new Vector2(((anchorMin.x + anchorMax.x) * 0.5f - 0.5f) * size.x, ((anchorMin.y + anchorMax.y) * 0.5f - 0.5f) * size.y);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = ParentSize;
                float w = size.x * (anchorMax.x - anchorMin.x) + sizeDelta.x;
                float h = size.y * (anchorMax.y - anchorMin.y) + sizeDelta.y;
                return new Rect(-w / 2, -h / 2, w, h);
            }
        }

        public override Vector3 localPosition
        {
            get { Vector2 a = AnchorPoint; return new Vector3(a.x + anchoredPosition.x, a.y + anchoredPosition.y, position3.z); }
            set { Vector2 a = AnchorPoint; anchoredPosition = new Vector2(value.x - a.x, value.y - a.y); position3.z = value.z; }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 parentSize = ParentSize;
            if (axis == Axis.Horizontal) sizeDelta.x = size - parentSize.x * (anchorMax.x - anchorMin.x);
            else sizeDelta.y = size - parentSize.y * (anchorMax.y - anchorMin.y);
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            Vector3 c = position, s = lossyScale;
            float hw = rect.width * 0.5f * s.x, hh = rect.height * 0.5f * s.y;
            corners[0] = new Vector3(c.x - hw, c.y - hh, c.z);
            corners[1] = new Vector3(c.x - hw, c.y + hh, c.z);
            corners[2] = new Vector3(c.x + hw, c.y + hh, c.z);
            corners[3] = new Vector3(c.x + hw, c.y - hh, c.z);
        }

        internal bool Contains(Vector2 point)
        {
            Vector3[] corners = new Vector3[4];
            GetWorldCorners(corners);
            return point.x >= corners[0].x && point.x <= corners[2].x && point.y >= corners[0].y && point.y <= corners[2].y;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>A running coroutine, or a pending Invoke when method is set.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal float wakeTime;
        internal int wakeFrame;
        internal bool atEndOfFrame;
    }

    /// <summary>The engine's own loop: the scene registry, the life cycle of scripts and the frames.</summary>
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        internal static readonly List<Coroutine> invokes = new List<Coroutine>();
        private static readonly List<Coroutine> routines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static string activeScene, pendingScene;
        internal static bool building, quitRequested;
        internal static int frameCount, scenesLoaded;

        /// <summary>Ends every object and timer, for a new run in the same process.</summary>
        internal static void Reset()
        {
            foreach (GameObject g in objects.ToList()) DestroyNow(g);
            invokes.Clear();
            routines.Clear();
            destroyQueue.Clear();
            activeScene = pendingScene = null;
            quitRequested = false;
            frameCount = 0;
            Time.time = Time.realtimeSinceStartup = 0;
            Time.deltaTime = 1f / 30f;
        }

        internal static void LoadSceneNow(string sceneName)
        {
            foreach (GameObject g in objects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList()) DestroyNow(g);
            activeScene = sceneName;
            scenesLoaded++;
            building = true;
            try { sceneBuilders[sceneName](); }
            finally { building = false; }
            foreach (GameObject g in objects.Where(g => g.transform.parent == null).ToList()) Wake(g);
        }

        internal static void MakePrefab(GameObject root) { root.isPrefab = true; }

        /// <summary>Awake for the components that have not had it, on an active object outside the prefabs.</summary>
        internal static void Wake(GameObject g)
        {
            if (building || !g.IsLive) return;
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
            {
                if (b.awoken || b.isDestroyed) continue;
                b.awoken = true;
                Call(b, "Awake");
            }
            foreach (Transform child in g.transform) Wake(child.gameObject);
        }

        internal static List<Component> LiveComponents()
        {
            return objects.Where(g => g.IsLive)
                .SelectMany(g => g.components).Where(c => !c.isDestroyed).ToList();
        }

        internal static void Call(MonoBehaviour b, string name)
        {
            // A message that returns an IEnumerator, such as a coroutine Start, is invoked but its
            // result is dropped, so it does not run as a coroutine as it would in Unity.
            string key = b.GetType().FullName + "." + name;
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                for (Type t = b.GetType(); m == null && t != null; t = t.BaseType)
                {
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[key] = m;
            }
            if (m == null) return;
            try { m.Invoke(b, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        /// <summary>Runs a coroutine to its next yield and files it under what it waits for.</summary>
        internal static void Step(Coroutine c)
        {
            routines.Remove(c);
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); return; }
            if (!more) return;
            object wait = c.routine.Current;
            // Any yielded value other than WaitForEndOfFrame or WaitForSeconds, including a
            // Coroutine, waits one frame here; Unity waits for a yielded Coroutine to finish.
            c.atEndOfFrame = wait is WaitForEndOfFrame;
            c.wakeFrame = frameCount + 1;
            c.wakeTime = wait is WaitForSeconds ? Time.time + ((WaitForSeconds)wait).seconds : 0;
            routines.Add(c);
        }

        private static bool Alive(MonoBehaviour b) { return !b.isDestroyed && b.gameObject.activeInHierarchy; }

        private static void RunRoutines(bool endOfFrame)
        {
            foreach (Coroutine c in routines.ToList())
            {
                if (!Alive(c.owner)) { routines.Remove(c); continue; }
                if (c.atEndOfFrame == endOfFrame && (endOfFrame || (frameCount >= c.wakeFrame && Time.time >= c.wakeTime))) Step(c);
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (!ReferenceEquals(obj, null)) destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            Component c = obj as Component;
            if (c != null)
            {
                c.isDestroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            GameObject g = (GameObject)obj;
            foreach (Transform child in g.transform) DestroyNow(child.gameObject);
            foreach (Component part in g.components) part.isDestroyed = true;
            g.isDestroyed = true;
            g.transform.SetParent(null, false);
            objects.Remove(g);
        }

        /// <summary>One frame: Start, Update, invokes and coroutines, LateUpdate, the end of the frame, then a pending scene.</summary>
        internal static void RunFrame()
        {
            frameCount++;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += Time.deltaTime;
            List<MonoBehaviour> live = LiveComponents().OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour b in live.Where(b => b.enabled && !b.started).ToList())
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (MonoBehaviour b in live) if (b.started && b.enabled && Alive(b)) Call(b, "Update");
            foreach (Coroutine i in invokes.Where(i => i.wakeTime <= Time.time).ToList())
            {
                invokes.Remove(i);
                if (!i.owner.isDestroyed) Call(i.owner, i.method);
            }
            RunRoutines(false);
            foreach (MonoBehaviour b in live) if (b.started && b.enabled && Alive(b)) Call(b, "LateUpdate");
            RunRoutines(true);
            foreach (KeyValuePair<Object, float> d in destroyQueue.Where(d => d.Value <= Time.time).ToList())
            {
                destroyQueue.Remove(d);
                if (!d.Key.isDestroyed) DestroyNow(d.Key);
            }
            if (pendingScene != null)
            {
                string next = pendingScene;
                pendingScene = null;
                LoadSceneNow(next);
            }
            Input.EndFrame();
        }

        /// <summary>Copies a prefab or an object with its children and components; references inside the copied tree point at the copy.</summary>
        internal static GameObject Clone(GameObject source)
        {
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject clone = CloneTree(source, null, map);
            foreach (KeyValuePair<object, object> pair in map.ToList())
            {
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            }
            return clone;
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            bool wasBuilding = building;
            building = true;
            GameObject copy = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            building = wasBuilding;
            copy.SetActiveSilently(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Skip(1)) map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            if (parent != null)
            {
                copy.transform.parentTransform = parent;
                parent.children.Add(copy.transform);
            }
            foreach (Transform child in source.transform) CloneTree(child.gameObject, copy.transform, map);
            return copy;
        }

        /// <summary>The engine's own parts copy all their state; a script copies its public fields, as the engine serializes them.</summary>
        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
            {
                bool engineType = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // A script's private field marked SerializeField is skipped in this stub,
                    // though Unity copies it into the clone.
                    if (f.IsNotSerialized || (!engineType && (!f.IsPublic || f.IsInitOnly))) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        internal static object Remap(object value, Dictionary<object, object> map)
        {
            object mapped;
            if (value == null) return null;
            if (map.TryGetValue(value, out mapped)) return mapped;
            if (value is Events.UnityEventBase) return ((Events.UnityEventBase)value).CloneMapped(map);
            Array array = value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            IList list = value as IList;
            if (list != null && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // An instance of a plain serializable class is shared by the original and the clone
            // here, where Unity's serialization gives the clone its own copy.
            return value;
        }
    }
}
