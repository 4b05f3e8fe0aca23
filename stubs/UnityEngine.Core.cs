// Stand-in for the Unity engine (UnityEngine): objects, components, transforms and messages.
// Not Unity's code; a plain replacement so the game's scripts build and run headless.
// Stand-in only (no Unity member): Engine, the host side that builds scenes and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string h) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public Type type; public RequireComponent(Type t) { type = t; } }
    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; public int order; }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName = "";
        public virtual string name { get => objectName; set => objectName = value; }

        static bool Dead(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object o) => o is Object u ? this == u : o is null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static void Destroy(Object o, float t = 0) { if (!Dead(o)) Engine.destroyQueue.Add((o, Time.time + t)); }
        /// <summary>
        /// Marks the root of whatever hierarchy holds the object, so a child keeps its whole root
        /// across loads; Unity applies this only to root objects and warns for a child.
        /// </summary>
        public static void DontDestroyOnLoad(Object o)
        {
            GameObject g = o as GameObject ?? (o as Component)?.gameObject;
            if (g != null) g.transform.root.gameObject.keep = true;
        }
        public static Object Instantiate(Object original) => Engine.Clone(original, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, (position, rotation));
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, (position, rotation));
        public static T FindObjectOfType<T>() where T : Object =>
            Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool asset, keep;
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            asset = Engine.buildingAsset > 0;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            if (!asset) Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            // Only turning an object on wakes its components here; unlike Unity, no OnEnable or
            // OnDisable is sent when it is switched on or off.
            activeSelf = value;
            if (activeInHierarchy) Engine.Wake(this);
        }
        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (activeInHierarchy) Engine.Wake(this);
            return c;
        }
        internal void Attach(Component c) { c.gameObject = this; components.Add(c); }

        public Component GetComponent(Type t) => components.FirstOrDefault(c => t.IsInstanceOfType(c) && !c.destroyed);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Engine.Tree(this).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        /// <summary>
        /// A method that no component defines is skipped silently here, whereas Unity's SendMessage
        /// logs an error by default when nothing receives it.
        /// </summary>
        public void SendMessage(string method, object value = null) => Engine.Send(this, method, value);
        public void BroadcastMessage(string method, object value = null)
        {
            foreach (GameObject g in Engine.Tree(this).Where(g => g.activeInHierarchy).ToList()) Engine.Send(g, method, value);
        }

        /// <summary>
        /// Compares the whole name only; Unity's GameObject.Find also accepts a path with slashes.
        /// </summary>
        public static GameObject Find(string name) =>
            Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy && !g.destroyed);
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        /// <summary>
        /// An undefined tag simply finds nothing in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.objects.Where(g => g.tag == tag && g.activeInHierarchy && !g.destroyed).ToArray();
    }

    public class Component : Object
    {
        [NonSerialized] public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public Component GetComponent(Type t) => gameObject.GetComponent(t);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public void SendMessage(string method, object value = null) => gameObject.SendMessage(method, value);
        public void BroadcastMessage(string method, object value = null) => gameObject.BroadcastMessage(method, value);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here, so setting it runs no OnEnable or OnDisable, which Unity's enabled
        /// property does.
        /// </summary>
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;
        public void Invoke(string method, float time) => Engine.invokes.Add((this, method, Time.time + time));
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        [NonSerialized] Transform parentTransform;
        [NonSerialized] internal List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 pos = position; Quaternion rot = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; }
        }
        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        /// <summary>
        /// Matches direct children by exact name only; Unity's Transform.Find also takes a path of
        /// names.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Matrix4x4 localToWorldMatrix => Matrix4x4.TRS(position, rotation, lossyScale);
        public Matrix4x4 worldToLocalMatrix { get { Matrix4x4 m = localToWorldMatrix; m.inverse = true; return m; } }
        public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint(p);
        public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint(p);
        public void Translate(Vector3 d) => position += rotation * d;
        public void Rotate(Vector3 e) => localRotation = localRotation * Quaternion.Euler(e);
    }

    /// <summary>
    /// Stand-in only: the host's side. Scene builders, assets, the frame loop, input feeding and
    /// the logs of sounds and addresses that a player would hear and see.
    /// </summary>
    public static class Engine
    {
        public const float frameTime = 1 / 60f;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<(Object o, float at)> destroyQueue = new List<(Object, float)>();
        internal static List<(MonoBehaviour m, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static int buildingAsset, buildingScene;
        static Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static int pendingScene = -1;
        static float fixedTime;
        public static List<string> sounds = new List<string>(), urls = new List<string>(), errors = new List<string>();

        public static void RegisterScene(int buildIndex, Action build) => scenes[buildIndex] = build;
        public static void AddResource(string name, Object asset) => resources[name] = asset;
        public static IEnumerable<GameObject> Objects() => objects.Where(g => g.activeInHierarchy && !g.destroyed).ToList();

        public static GameObject Prefab(string name, Action<GameObject> build)
        {
            buildingAsset++;
            try { GameObject g = new GameObject(name); build(g); return g; }
            finally { buildingAsset--; }
        }

        /// <summary>Destroys every object and clears the registries, input, time and logs.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects.ToList()) DestroyNow(g);
            objects.Clear(); destroyQueue.Clear(); invokes.Clear(); scenes.Clear(); resources.Clear();
            sounds.Clear(); urls.Clear(); errors.Clear();
            pendingScene = -1; fixedTime = 0;
            SceneManagement.SceneManager.Clear();
            Time.Reset(); Input.Reset(); PlayerPrefs.Reload();
        }

        public static void LoadScene(int index)
        {
            pendingScene = -1;
            foreach (GameObject g in objects.Where(g => g.transform.parent == null && !g.keep).ToList()) DestroyNow(g);
            SceneManagement.SceneManager.active = index;
            List<GameObject> before = objects.ToList();
            buildingScene++;
            try { scenes[index](); }
            finally { buildingScene--; }
            foreach (GameObject g in objects.Except(before).ToList())
                if (g.activeInHierarchy) Wake(g);
            SceneManagement.SceneManager.Loaded(index);
        }

        public static void Wait(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f; t += frameTime) Frame();
        }

        public static void Frame()
        {
            Input.BeginFrame();
            Time.deltaTime = frameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += frameTime;
            fixedTime += Time.deltaTime;
            Starts();
            while (fixedTime >= Time.fixedDeltaTime)
            {
                fixedTime -= Time.fixedDeltaTime;
                float dt = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Call("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
                Time.deltaTime = dt;
                Starts();
            }
            Input.MouseEvents();
            foreach (var i in invokes.Where(i => i.at <= Time.time).ToList())
            {
                invokes.Remove(i);
                if (i.m) Send(i.m, i.method, null);
            }
            Call("Update");
            Call("LateUpdate");
            Audio();
            foreach (var d in destroyQueue.Where(d => d.at <= Time.time).ToList())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.o);
            }
            if (pendingScene >= 0) LoadScene(pendingScene);
        }

        public static void SetKey(KeyCode k, bool held) => Input.Set(k, held);
        public static void SetMouse(Vector3 screenPosition, bool held) { Input.mousePosition = screenPosition; Input.mouseHeld = held; }
        public static void SetFocus(bool focus)
        {
            foreach (GameObject g in objects.ToList()) Send(g, "OnApplicationFocus", focus);
        }

        static IEnumerable<MonoBehaviour> Live() =>
            objects.Where(g => g.activeInHierarchy && !g.destroyed).SelectMany(g => g.components).OfType<MonoBehaviour>()
                .Where(m => m.awoken && m.enabled && !m.destroyed).ToList();

        static void Starts()
        {
            List<MonoBehaviour> todo;
            while ((todo = Live().Where(m => !m.started).ToList()).Count > 0)
                foreach (MonoBehaviour m in todo)
                    if (!m.started && !m.destroyed) { m.started = true; Invoke(m, "Start"); }
        }

        static void Call(string method)
        {
            foreach (MonoBehaviour m in Live())
                if (m.started && m.enabled && !m.destroyed && m.gameObject.activeInHierarchy) Invoke(m, method);
        }

        static HashSet<MonoBehaviour> heard = new HashSet<MonoBehaviour>();
        static void Audio()
        {
            float[] buffer = new float[2048];
            foreach (MonoBehaviour m in Live())
                if (m.GetComponent<AudioSource>() != null && Find(m.GetType(), "OnAudioFilterRead") != null)
                {
                    if (heard.Add(m)) sounds.Add("sfxr");
                    Invoke(m, "OnAudioFilterRead", buffer, 2);
                }
        }

        internal static void Wake(GameObject g)
        {
            if (g.asset || buildingScene > 0) return;
            foreach (GameObject o in Tree(g).Where(o => o.activeInHierarchy).ToList())
                foreach (MonoBehaviour m in o.components.OfType<MonoBehaviour>().ToList())
                    if (!m.awoken && !m.destroyed) { m.awoken = true; Invoke(m, "Awake"); }
        }

        internal static IEnumerable<GameObject> Tree(GameObject g) =>
            new[] { g }.Concat(g.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (GameObject c in Tree(g).Reverse().ToList())
                {
                    foreach (Component k in c.components.ToList()) DestroyNow(k);
                    c.destroyed = true;
                    objects.Remove(c);
                }
                g.transform.parent?.children.Remove(g.transform);
            }
            else if (o is Component k)
            {
                if (k is MonoBehaviour m && m.awoken) Invoke(m, "OnDestroy");
                k.destroyed = true;
                if (!(k is Transform)) k.gameObject.components.Remove(k);
            }
            else o.destroyed = true;
        }

        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Find(Type t, string name)
        {
            if (methods.TryGetValue((t, name), out MethodInfo mi)) return mi;
            for (Type b = t; b != null && mi == null; b = b.BaseType)
                mi = b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 2).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(t, name)] = mi;
        }

        internal static void Invoke(Component c, string name, params object[] args)
        {
            MethodInfo mi = Find(c.GetType(), name);
            if (mi == null) return;
            var ps = mi.GetParameters();
            object[] a = ps.Select((p, i) => i < args.Length && args[i] != null ? args[i]
                : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
            try { mi.Invoke(c, a); }
            catch (TargetInvocationException e)
            {
                string err = $"{c.GetType().Name}.{name}: {e.InnerException}";
                errors.Add(err);
                Console.Error.WriteLine(err);
            }
        }

        internal static void Send(GameObject g, string name, object value)
        {
            foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>().ToList())
                if (!m.destroyed) Invoke(m, name, value);
        }
        internal static void Send(MonoBehaviour m, string name, object value) => Invoke(m, name, value);

        // Instantiate: a deep copy of the object's hierarchy with the fields Unity would serialize;
        // references into the copied hierarchy point at the copies.
        internal static Object Clone(Object original, (Vector3 p, Quaternion r)? at)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            int saved = buildingAsset;
            buildingAsset = 0;
            GameObject copy = CopyTree(src, null, map);
            buildingAsset = saved;
            copy.name = src.name + "(Clone)";
            if (at.HasValue) { copy.transform.position = at.Value.p; copy.transform.rotation = at.Value.r; }
            else { copy.transform.position = src.transform.position; copy.transform.rotation = src.transform.rotation; }
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            if (copy.activeInHierarchy) Wake(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject g = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            if (!src.activeSelf) g.SetActive(false);
            g.transform.SetParent(parent, false);
            g.transform.localPosition = src.transform.localPosition;
            g.transform.localRotation = src.transform.localRotation;
            g.transform.localScale = src.transform.localScale;
            map[src] = g; map[src.transform] = g.transform;
            foreach (Component c in src.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(n);
                map[c] = n;
            }
            foreach (Transform t in src.transform.children) CopyTree(t.gameObject, g.transform, map);
            return g;
        }

        static bool Engine_(Type t) => t.Namespace != null && t.Namespace.StartsWith("UnityEngine");

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (!Engine_(t) && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    object v = CopyValue(f.GetValue(from), map, Engine_(t), out bool skip);
                    if (!skip) f.SetValue(to, v);
                }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, bool engine, out bool skip)
        {
            skip = false;
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case string _: return v;
                case Array a when a.Rank == 1:
                    Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, engine, out _), i);
                    return n;
                case IList l when v.GetType().IsGenericType:
                    IList nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object e in l) nl.Add(CopyValue(e, map, engine, out _));
                    return nl;
                // The clone gets a copy of each dictionary here, whereas Unity does not serialize
                // dictionaries, so its clone keeps whatever the field initializer makes.
                case IDictionary d:
                    return Activator.CreateInstance(v.GetType(), d);
            }
            Type t = v.GetType();
            if (t.IsValueType || engine && !t.IsSerializable) return v;
            if (!t.IsSerializable || t.IsArray) { skip = true; return null; }
            object c = Activator.CreateInstance(t, true);
            CopyFields(v, c, map);
            return c;
        }
    }
}
