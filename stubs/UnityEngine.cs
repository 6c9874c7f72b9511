// Stand-in for the Unity engine (UnityEngine): objects, components, transforms, serialization on AddComponent and
// Instantiate, messages, coroutines, invokes, scenes, Resources, assets, Time, Application, JsonUtility.
// It runs no editor, renderer or device; the host (example, tests) drives it through UnityEngine.Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class Object
    {
        static int NextId;
        readonly int InstanceId = ++NextId;
        internal bool Destroyed;
        string ObjectName;

        public virtual string name { get { return ObjectName; } set { ObjectName = value; } }
        public int GetInstanceID() { return InstanceId; }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.Destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && !this; }
        public override int GetHashCode() { return InstanceId; }
        public override string ToString() { return name; }

        /// <summary>
        /// Only a GameObject original is handled in this stub; Unity also accepts a component,
        /// copies its GameObject and returns the copy's matching component.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject clone = Host.Clone(original as GameObject);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Host.WakeTree(clone);
            return clone as T;
        }

        public static void Destroy(Object obj) { if (obj) Host.PendingDestroy.Add(obj); }
        public static void DestroyImmediate(Object obj) { Host.DestroyNow(obj); }

        /// <summary>
        /// Marks the root of the target's hierarchy as kept, whereas Unity requires a root object
        /// and only warns when given a child.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.Kept = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Host.Objects)
                if (go.activeInHierarchy && !go.IsAsset)
                    foreach (Component c in go.Components)
                        if (c is T found && c) return found;
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool Kept, Asset;
        bool Active = true;

        public int layer;
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            Components.Add(transform);
            Host.Objects.Add(this);
            foreach (Type t in components.Where(t => t != typeof(RectTransform)))
                AddComponent(t);
        }

        public bool activeSelf { get { return Active; } }
        public bool activeInHierarchy { get { return Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        internal bool IsAsset { get { return transform.root.gameObject.Asset; } }

        /// <summary>
        /// Deactivating sends no OnDisable in this stub, unlike Unity; becoming active in the
        /// hierarchy again sends OnEnable, and Awake only the first time, as Unity does.
        /// </summary>
        public void SetActive(bool value)
        {
            if (Active == value) return;
            bool wasActive = activeInHierarchy;
            Active = value;
            if (!wasActive && activeInHierarchy)
                Host.WakeTree(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            Serialization.InitFields(c, 0);
            Components.Add(c);
            Host.Live.Add(c);
            if (Host.Loading > 0) Host.Asleep.Add(c);
            else if (activeInHierarchy && !IsAsset) Host.Wake(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in Components)
                if (c is T found && !c.Destroyed) return found;
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default(T);
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in transform.Children)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        /// <summary>
        /// A component without the named method is passed over silently, whereas Unity's default
        /// options log an error when nothing receives the message.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in Components.ToList())
                if (c) Host.Call(c, methodName, value);
        }

        public void BroadcastMessage(string methodName, object value = null)
        {
            SendMessage(methodName, value);
            foreach (Transform child in transform.Children.ToList())
                child.gameObject.BroadcastMessage(methodName, value);
        }
    }

    public class Component : Object
    {
        internal bool Awoken, Started;

        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }
        public void BroadcastMessage(string methodName, object value = null) { gameObject.BroadcastMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field in this stub, so switching it sends no OnEnable or OnDisable, unlike
        /// Unity, whose setter does.
        /// </summary>
        public bool enabled = true;
    }

    public class Coroutine
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal float WakeAt;
        internal int WakeFrame;
        internal bool Stopped;
    }

    public class WaitForSeconds
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) { Debug.Log(message); }

        /// <summary>
        /// On an inactive object the routine is neither run nor kept and nothing is logged, whereas
        /// Unity reports that the coroutine could not be started.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { Owner = this, Routine = routine };
            if (Host.Step(c)) Host.Coroutines.Add(c);
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Host.Coroutines.Where(c => c.Owner == this && c.Routine == routine)) c.Stopped = true;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stopped = true; }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Host.Coroutines.Where(c => ReferenceEquals(c.Owner, this))) c.Stopped = true;
            if (Host.Running != null && ReferenceEquals(Host.Running.Owner, this)) Host.Running.Stopped = true;
        }

        public void Invoke(string methodName, float time)
        {
            Host.Invokes.Add(Tuple.Create(this, methodName, Time.time + time));
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> Children = new List<Transform>();
        Transform Parent;

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return Parent; } set { SetParent(value); } }
        public Transform root { get { return Parent == null ? this : Parent.root; } }
        public int childCount { get { return Children.Count; } }
        public Transform GetChild(int index) { return Children[index]; }
        /// <summary>
        /// Matches a direct child's name only, whereas Unity's lookup also follows a path such as
        /// a/b.
        /// </summary>
        public Transform FindChild(string name) { return Children.Find(c => c.name == name); }
        public IEnumerator GetEnumerator() { return Children.ToList().GetEnumerator(); }

        public Vector3 lossyScale { get { return Parent == null ? localScale : Vector3.Scale(Parent.lossyScale, localScale); } }

        public Vector3 position
        {
            get { return Parent == null ? localPosition : Parent.TransformPoint(localPosition); }
            set { localPosition = Parent == null ? value : Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return Parent == null ? localRotation : Parent.rotation * localRotation; }
            set { localRotation = Parent == null ? value : Quaternion.Inverse(Parent.rotation) * value; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 point) { return position + rotation * Vector3.Scale(lossyScale, point); }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            Vector3 scale = lossyScale;
            return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
        }

        public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }

        /// <summary>
        /// World position and rotation are kept but localScale is left unchanged, whereas Unity
        /// also adjusts it to keep the world scale.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Attach(newParent);
            position = worldPosition;
            rotation = worldRotation;
        }

        internal void Attach(Transform newParent)
        {
            if (Parent != null) Parent.Children.Remove(this);
            Parent = newParent;
            if (Parent != null) Parent.Children.Add(this);
        }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.Self ? rotation * translation : translation;
        }

        public void Translate(float x, float y, float z, Space relativeTo = Space.Self) { Translate(new Vector3(x, y, z), relativeTo); }

        public void Rotate(float x, float y, float z, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.Euler(x, y, z);
            else rotation = Quaternion.Euler(x, y, z) * rotation;
        }

        public void LookAt(Transform target) { rotation = Quaternion.LookRotation(target.position - position); }
    }

    public class RectTransform : Transform
    {
        public Vector2 offsetMin;
        public Vector2 offsetMax;
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }
        public TextAsset(string name, string text) { this.name = name; this.text = text; }
    }

    public class Sprite : Object { public Sprite(string name) { this.name = name; } }
    public class Material : Object { public Material(string name) { this.name = name; } }
    public class AudioClip : Object { public AudioClip(string name) { this.name = name; } }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            Object asset;
            return Assets.TryGetValue(path, out asset) ? asset as T : null;
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        /// <summary>
        /// Each frame advances game time by a fixed fixedDeltaTime times timeScale, 0.02 s at scale
        /// 1, unlike Unity's measured frame time.
        /// </summary>
        public static float deltaTime { get { return fixedDeltaTime * timeScale; } }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        /// <summary>
        /// Logs go nowhere until the host sets Output, whereas Unity writes them to its console and
        /// log.
        /// </summary>
        public static TextWriter Output = TextWriter.Null;
        public static void Log(object message) { Output.WriteLine(message); }
    }

    public static class Application
    {
        static string DataPath = Path.Combine(Path.GetTempPath(), "KnightsVsOrcs");

        /// <summary>
        /// Settable in this stub, defaulting under the system temp folder, and each read creates
        /// the directory; Unity's path is read-only and fixed per platform.
        /// </summary>
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(DataPath); return DataPath; }
            set { DataPath = value; }
        }
    }

    public static class JsonUtility
    {
        static readonly System.Text.Json.JsonSerializerOptions Options = new System.Text.Json.JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// System.Text.Json with fields included also writes public properties and skips private
        /// [SerializeField] fields, the reverse of Unity's JsonUtility on both counts.
        /// </summary>
        public static string ToJson(object obj) { return System.Text.Json.JsonSerializer.Serialize(obj, obj.GetType(), Options); }
        public static T FromJson<T>(string json) { return System.Text.Json.JsonSerializer.Deserialize<T>(json, Options); }
    }

    public static class LayerMask
    {
        public static int NameToLayer(string layerName)
        {
            // Only three layer names are known, each at a fixed index, whereas Unity reads them
            // from the project's layer settings.
            switch (layerName)
            {
                case "Default": return 0;
                case "TeamA": return 8;
                case "TeamB": return 9;
                default: return -1;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class PropertyAttribute : Attribute { public int order; }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    public class HideInInspector : Attribute { }
    public class SerializeField : Attribute { }

    static class Serialization
    {
        static readonly Assembly Engine = typeof(Object).Assembly;

        static IEnumerable<FieldInfo> Fields(Type type, bool all)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (all || t.Assembly == Engine || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)))
                        yield return f;
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && t != typeof(string);
        }

        static object Create(Type t)
        {
            return t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static void InitFields(object target, int depth)
        {
            if (depth > 7 || target.GetType().Assembly == Engine) return;
            foreach (FieldInfo f in Fields(target.GetType(), false))
            {
                Type t = f.FieldType;
                if (f.GetValue(target) != null) continue;
                if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
                else if (IsSerializableClass(t))
                {
                    object value = Create(t);
                    InitFields(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map, bool all = false)
        {
            foreach (FieldInfo f in Fields(source.GetType(), all))
                f.SetValue(target, CopyValue(f.GetValue(source), map));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (value is Object o) return map.TryGetValue(o, out Object clone) ? clone : o;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (IsSerializableClass(value.GetType()))
            {
                object copy = Create(value.GetType());
                CopyFields(value, copy, map);
                return copy;
            }
            // A value whose class lacks [Serializable] ends up shared by reference between source
            // and clone, whereas Unity does not serialize such a field, so its clone would not
            // receive it.
            return value;
        }

        internal static void CopyComponent(Component source, Component target, Dictionary<Object, Object> map)
        {
            if (source is Transform from)
            {
                Transform to = (Transform)target;
                to.localPosition = from.localPosition;
                to.localRotation = from.localRotation;
                to.localScale = from.localScale;
                if (from is RectTransform rect)
                {
                    ((RectTransform)to).offsetMin = rect.offsetMin;
                    ((RectTransform)to).offsetMax = rect.offsetMax;
                }
                return;
            }
            CopyFields(source, target, map, source.GetType().Assembly == Engine);
        }
    }

    /// <summary>The host's side of the engine: scenes and resources it registers, frames it runs, messages it sends.</summary>
    public static class Host
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Component> Live = new List<Component>();
        internal static readonly List<Component> Asleep = new List<Component>();
        internal static readonly List<Object> PendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<Tuple<MonoBehaviour, string, float>> Invokes = new List<Tuple<MonoBehaviour, string, float>>();
        internal static readonly Dictionary<int, Tuple<string, Action>> Scenes = new Dictionary<int, Tuple<string, Action>>();
        internal static readonly List<Tuple<int, SceneManagement.LoadSceneMode>> PendingLoads = new List<Tuple<int, SceneManagement.LoadSceneMode>>();
        internal static readonly HashSet<long> Contacts = new HashSet<long>();
        static readonly Dictionary<Tuple<Type, string>, MethodInfo> Methods = new Dictionary<Tuple<Type, string>, MethodInfo>();
        internal static Coroutine Running;
        internal static int Loading;

        public static event Action Cleared;

        public static void RegisterScene(int buildIndex, string name, Action build) { Scenes[buildIndex] = Tuple.Create(name, build); }
        public static void RegisterResource(string path, Object asset) { Resources.Assets[path] = asset; }

        /// <summary>A prefab: an asset root that is never awake, updated or found; Instantiate makes live copies.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            var prefab = new GameObject(name, components.Where(t => t == typeof(RectTransform)).ToArray()) { Asset = true };
            foreach (Type t in components.Where(t => t != typeof(RectTransform))) prefab.AddComponent(t);
            return prefab;
        }

        /// <summary>
        /// Physics steps here after Update, invokes and coroutines, whereas Unity runs its fixed
        /// physics step before Update.
        /// </summary>
        public static void Frame()
        {
            Time.time += Time.deltaTime;
            RunStarts();
            foreach (Component c in Live.ToList())
                if (c is Behaviour b && b.Started && b.enabled && b && b.gameObject.activeInHierarchy && !b.gameObject.IsAsset)
                    Call(b, "Update");
            foreach (var invoke in Invokes.Where(i => i.Item3 <= Time.time).ToList())
            {
                Invokes.Remove(invoke);
                if (invoke.Item1) Call(invoke.Item1, invoke.Item2);
            }
            foreach (Coroutine c in Coroutines.ToList())
                if (c.WakeAt <= Time.time && c.WakeFrame <= Time.frameCount && !c.Stopped && !Step(c)) c.Stopped = true;
            Coroutines.RemoveAll(c => c.Stopped);
            Physics.Step(Live);
            foreach (Object obj in PendingDestroy.ToList()) DestroyNow(obj);
            PendingDestroy.Clear();
            foreach (var load in PendingLoads.ToList()) Load(load.Item1, load.Item2);
            PendingLoads.Clear();
            Time.frameCount++;
        }

        public static void Run(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end) Frame();
        }

        /// <summary>Runs frames until done is true (true) or seconds of game time have passed (false).</summary>
        public static bool RunUntil(Func<bool> done, float seconds)
        {
            float end = Time.time + seconds;
            while (!done())
            {
                if (Time.time >= end) return false;
                Frame();
            }
            return true;
        }

        public static void Pause(bool paused) { Send("OnApplicationPause", paused); }
        public static void Quit() { Send("OnApplicationQuit", null); }

        /// <summary>Clears every object, scene, resource, timer and outside stand-in between runs.</summary>
        public static void Reset()
        {
            foreach (GameObject go in Objects.ToList()) DestroyNow(go);
            Objects.Clear(); Live.Clear(); Asleep.Clear(); PendingDestroy.Clear(); Coroutines.Clear(); Invokes.Clear();
            Scenes.Clear(); PendingLoads.Clear(); Contacts.Clear(); Resources.Assets.Clear();
            SceneManagement.SceneManager.Loaded.Clear();
            SceneManagement.SceneManager.Active = default(SceneManagement.Scene);
            Time.time = 0; Time.frameCount = 0; Time.timeScale = 1f;
            Cleared?.Invoke();
        }

        static void Send(string message, object value)
        {
            foreach (Component c in Live.ToList())
                if (c is MonoBehaviour && c && !c.gameObject.IsAsset) Call(c, message, value);
        }

        static void RunStarts()
        {
            while (true)
            {
                List<Component> pending = Live.Where(c => c is Behaviour b && !b.Started && b.Awoken && b.enabled && b
                    && b.gameObject.activeInHierarchy && !b.gameObject.IsAsset).ToList();
                if (pending.Count == 0) return;
                foreach (Component c in pending)
                {
                    c.Started = true;
                    if (c) Call(c, "Start");
                }
            }
        }

        internal static bool Step(Coroutine c)
        {
            if (!c.Owner || !c.Owner.gameObject.activeInHierarchy) return false;
            Coroutine outer = Running;
            Running = c;
            try
            {
                if (!c.Routine.MoveNext() || c.Stopped) return false;
            }
            finally { Running = outer; }
            // Only WaitForSeconds delays the routine; any other yielded value, a nested
            // IEnumerator or Coroutine included, resumes it next frame, whereas Unity waits for a
            // nested routine to finish.
            c.WakeAt = c.Routine.Current is WaitForSeconds wait ? Time.time + wait.Seconds : Time.time;
            c.WakeFrame = Time.frameCount + 1;
            return true;
        }

        internal static void Wake(Component c)
        {
            if (!c) return;
            if (!c.Awoken)
            {
                c.Awoken = true;
                Call(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && c) Call(c, "OnEnable");
        }

        internal static void WakeTree(GameObject go)
        {
            if (Loading > 0 || !go.activeInHierarchy || go.IsAsset) return;
            foreach (Component c in go.Components.ToList()) Wake(c);
            foreach (Transform child in go.transform.Children.ToList()) WakeTree(child.gameObject);
        }

        internal static GameObject Clone(GameObject source)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component).ToList())
                Serialization.CopyComponent((Component)pair.Key, (Component)pair.Value, map);
            return clone;
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            clone.layer = source.layer;
            clone.tag = source.tag;
            if (!source.activeSelf) clone.SetActive(false);
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (Component c in source.Components.Where(c => !(c is Transform)))
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType());
                copy.gameObject = clone;
                clone.Components.Add(copy);
                Live.Add(copy);
                if (Loading > 0) Asleep.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.Children)
                CloneTree(child.gameObject, map).transform.Attach(clone.transform);
            return clone;
        }

        /// <summary>
        /// No OnDisable or OnDestroy message is sent on destruction, unlike Unity.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.Children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.Components) { c.Destroyed = true; Live.Remove(c); }
                go.Destroyed = true;
                go.transform.Attach(null);
                Objects.Remove(go);
            }
            else if (obj is Component c)
            {
                c.Destroyed = true;
                c.gameObject.Components.Remove(c);
                Live.Remove(c);
            }
            else obj.Destroyed = true;
        }

        internal static void Load(int buildIndex, SceneManagement.LoadSceneMode mode)
        {
            var entry = Scenes[buildIndex];
            var scene = new SceneManagement.Scene { name = entry.Item1, buildIndex = buildIndex };
            if (mode == SceneManagement.LoadSceneMode.Single)
            {
                foreach (GameObject go in Objects.Where(g => g.transform.parent == null && !g.Kept && !g.Asset).ToList()) DestroyNow(go);
                SceneManagement.SceneManager.Loaded.Clear();
                SceneManagement.SceneManager.Active = scene;
            }
            SceneManagement.SceneManager.Loaded.Add(scene);
            Loading++;
            try { entry.Item2(); }
            finally { Loading--; }
            List<Component> asleep = Asleep.ToList();
            Asleep.Clear();
            foreach (Component c in asleep)
                if (c && c.gameObject.activeInHierarchy && !c.gameObject.IsAsset) Wake(c);
        }

        internal static void Call(object target, string method, object value = null)
        {
            Type type = target.GetType();
            var key = Tuple.Create(type, method);
            MethodInfo info;
            if (!Methods.TryGetValue(key, out info))
            {
                for (Type t = type; t != null && info == null; t = t.BaseType)
                    info = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == method && m.GetParameters().Length <= 1);
                Methods[key] = info;
            }
            if (info == null) return;
            // An exception from the called method reaches whoever ran the frame and cuts the frame
            // short, whereas Unity logs it and goes on with the other callbacks.
            try { info.Invoke(target, info.GetParameters().Length == 0 ? null : new[] { value }); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name;
        public int buildIndex;
        public bool IsValid() { return name != null; }
    }

    public static class SceneManager
    {
        internal static readonly List<Scene> Loaded = new List<Scene>();
        internal static Scene Active;

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Host.PendingLoads.Add(Tuple.Create(sceneBuildIndex, mode));
        }

        public static Scene GetSceneByName(string name) { return Loaded.FirstOrDefault(s => s.name == name); }
        public static Scene GetActiveScene() { return Active; }

        public static bool SetActiveScene(Scene scene)
        {
            if (!Loaded.Contains(scene)) throw new ArgumentException("SceneManager.SetActiveScene failed; scene '" + scene.name + "' is not loaded");
            Active = scene;
            return true;
        }
    }
}
