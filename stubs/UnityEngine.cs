// Stand-in for the Unity engine (UnityEngine): objects and components, transforms, the life cycle,
// coroutines, trigger contacts and raycasts, time, input, PlayerPrefs and the device services the
// game calls. There is no renderer: what is drawn is the state of these objects. Engine is the
// part that a host (example/) calls to load a scene and run its frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        internal virtual bool Dead => destroyed;
        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.Dead;

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original) => Engine.Clone(original);

        public static void Destroy(Object obj, float t = 0)
        {
            if (Alive(obj))
                Engine.toDestroy.Add((obj, Time.time + t));
        }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(g => !g.asset && g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        internal bool activeSelfValue = true, asset;
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }

        public GameObject(string name = "GameObject", params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
            Engine.objects.Add(this);
            foreach (Type type in types.Where(t => t != typeof(RectTransform)))
                AddComponent(type);
        }

        internal T Attach<T>(T c) where T : Component
        {
            c.go = this;
            components.Add(c);
            return c;
        }

        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool active => activeInHierarchy;

        /// <summary>
        /// Only Awake is sent here: this stub never sends OnEnable or OnDisable, which Unity sends
        /// when an object or script becomes active or inactive.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelfValue = value;
            if (value)
                Engine.Awaken(this);
        }

        public Component AddComponent(Type type)
        {
            Component c = Attach((Component)Activator.CreateInstance(type, true));
            Engine.Awaken(this);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy)
                return default;
            T found = GetComponent<T>();
            foreach (Transform child in transform.children)
                if (found == null)
                    found = child.gameObject.GetComponentInChildren<T>();
            return found;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t.gameObject.GetComponent<T>() is T c)
                    return c;
            return default;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, started;
        internal Dictionary<string, MethodInfo> messages;

        internal override bool Dead => destroyed || go.destroyed;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Transform : Component
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentValue; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Quaternion rotation
        {
            get => parentValue == null ? localRotation : parentValue.rotation * localRotation;
            set => localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value;
        }

        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale);
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 position
        {
            get => parentValue == null ? localPosition : parentValue.TransformPoint(localPosition);
            set => localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value);
        }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
            return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 p = position;
            Quaternion r = rotation;
            parentValue?.children.Remove(this);
            parentValue = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
            }
            if (gameObject.activeInHierarchy)
                Engine.Awaken(gameObject);
        }

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        /// <summary>
        /// Here the anchored position is just the local position's x and y. In Unity it is measured
        /// from the anchors, so the two agree only when the anchors sit at the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return StartCoroutine((IEnumerator)m.Invoke(this, new[] { value }));
        }
    }

    public class WaitForSecondsRealtime
    {
        readonly float until;
        public WaitForSecondsRealtime(float seconds) { until = Time.realtimeSinceStartup + seconds; }
        public bool keepWaiting => Time.realtimeSinceStartup < until;
    }

    public static class Time
    {
        public static float timeScale = 1;
        /// <summary>
        /// Both move only in Engine.Frame, by the fixed FrameTime, with time also scaled by
        /// timeScale. They never follow the wall clock as in Unity, and Engine.Reset sets them back
        /// to 0.
        /// </summary>
        public static float time, realtimeSinceStartup;
        public static float unscaledDeltaTime => Engine.FrameTime;
        public static float deltaTime => Engine.FrameTime * timeScale;
    }

    public enum KeyCode { Escape }
    public enum TouchPhase { Began, Moved }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    /// <summary>
    /// Set by the host: one pointer, as a mouse (and mirrored as the first touch), and keys pressed
    /// for one frame.
    /// </summary>
    public static class Input
    {
        public static bool multiTouchEnabled = true;
        public static Vector3 mousePosition;
        internal static bool held, heldBefore;
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static bool GetMouseButtonDown(int button) => held && !heldBefore;
        public static bool GetMouseButton(int button) => held;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static int touchCount => held ? 1 : 0;
        /// <summary>
        /// The index is ignored, and a held touch reads Moved on every frame after the first, even
        /// at rest. Unity would give Stationary then, and Ended on release, phases this stub lacks.
        /// </summary>
        public static Touch GetTouch(int index) =>
            new Touch { position = mousePosition, phase = heldBefore ? TouchPhase.Moved : TouchPhase.Began };

        public static void SetPointer(bool down, Vector3 position)
        {
            held = down;
            mousePosition = position;
        }

        public static void PressKey(KeyCode key) => keysDown.Add(key);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    /// <summary>
    /// Kept in the file that the PLAYERPREFS environment variable names (PlayerPrefs.txt in the
    /// working directory if unset); written on Save.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values = new Dictionary<string, string>();
        static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "PlayerPrefs.txt";

        /// <summary>
        /// Engine.Reset calls this, so values set but not saved are lost at the next scene, whereas
        /// Unity keeps them in memory for the whole session.
        /// </summary>
        internal static void Load()
        {
            values = new Dictionary<string, string>();
            if (File.Exists(FilePath))
                foreach (string[] kv in File.ReadAllLines(FilePath).Select(l => l.Split('\t')))
                    values[kv[0]] = kv[1];
        }

        public static void Save() => File.WriteAllLines(FilePath, values.Select(kv => kv.Key + "\t" + kv.Value));
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out string v) ? int.Parse(v) : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value.ToString();
    }

    public static class Application
    {
        // The host stands in for the editor's play mode.
        public static bool isEditor => true;
        public static bool isMobilePlatform => false;
        public static void OpenURL(string url) => Debug.Log("Open URL: " + url);
    }

    public enum AndroidActivityIndicatorStyle { Large, Small }

    public static class Handheld
    {
        static AndroidActivityIndicatorStyle style;
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle s) => style = s;
        public static void StartActivityIndicator() => Debug.Log("Activity indicator: " + style + " spinner on");
        public static void StopActivityIndicator() => Debug.Log("Activity indicator: off");
    }

    public enum ScreenOrientation { Portrait, LandscapeLeft }

    public static class Screen
    {
        public static int width = 1080, height = 1920;
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
    }

    public static class RenderSettings
    {
        public static bool fog = true;
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public enum SystemLanguage { English }

    public class Sprite : Object
    {
        public Vector2 size;
    }

    public class AnimationCurve { }

    public class Material : Object
    {
        public Color color = Color.white;
        public Material(Material source) { name = source.name; color = source.color; }
        public Material(string name) { this.name = name; }
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public void SetFloat(string name, float value) => floats[name] = value;
    }

    public class Renderer : Component
    {
        Material shared, instance;
        internal MaterialPropertyBlock properties;

        public Material sharedMaterial { get => instance ?? shared; set { shared = value; instance = null; } }

        // As in Unity, the first read of material gives this renderer its own copy.
        public Material material
        {
            get => instance ??= new Material(shared);
            set { shared = value; instance = null; }
        }

        public void SetPropertyBlock(MaterialPropertyBlock block) => properties = block;
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Vector2 size;
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Only Play and Stop change isPlaying here; Unity's system also stops by itself when a
        /// non-looping effect ends.
        /// </summary>
        public bool isPlaying;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class AudioClip : Object
    {
        public float length;
    }

    /// <summary>There is no speaker: what would be heard is counted in heard, by the source's object name.</summary>
    public class AudioSource : Behaviour
    {
        public static readonly Dictionary<string, int> heard = new Dictionary<string, int>();
        public AudioClip clip;
        public float volume = 1;

        /// <summary>
        /// Counted whatever the clip, and even when the source or its object is disabled, unlike
        /// Unity, which plays nothing for a disabled source.
        /// </summary>
        public void Play()
        {
            string sound = gameObject.name.Replace("(Clone)", "");
            if (AudioListener.volume > 0 && volume > 0)
                heard[sound] = heard.GetValueOrDefault(sound) + 1;
        }
    }

    public class Collider : Component
    {
        public Vector3 size = Vector3.one;

        /// <summary>The world box around the collider's box, turned and scaled with its object.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 e = Vector3.Scale(transform.lossyScale, size) / 2, extents = Vector3.zero;
                Quaternion r = transform.rotation;
                for (int i = 0; i < 3; i++)
                {
                    Vector3 axis = Vector3.zero;
                    axis[i] = e[i];
                    axis = r * axis;
                    extents += new Vector3(MathF.Abs(axis.x), MathF.Abs(axis.y), MathF.Abs(axis.z));
                }
                return new Bounds(transform.position, extents * 2);
            }
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        /// <summary>
        /// Layers are ignored and each collider is tested as its world box. A ray starting inside a
        /// box hits it at distance 0, whereas Unity's raycasts do not detect colliders that hold
        /// the origin.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.bounds.IntersectRay(ray, out float d) && d <= maxDistance && (hit.collider == null || d < hit.distance))
                    hit = new RaycastHit { collider = c, distance = d };
            return hit.collider != null;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public Color backgroundColor;

        /// <summary>
        /// The enabled flag is not checked here; Unity's Camera.main takes only an enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera");
        public float aspect => (float)Screen.width / Screen.height;
        float HalfHeight => MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = HalfHeight * v.z;
            return new Vector3((v.x / (h * aspect) + 1) / 2 * Screen.width, (v.y / h + 1) / 2 * Screen.height, v.z);
        }

        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 d = new Vector3((s.x / Screen.width * 2 - 1) * HalfHeight * aspect, (s.y / Screen.height * 2 - 1) * HalfHeight, 1);
            return new Ray(transform.position, transform.rotation * d);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    /// <summary>
    /// What the engine does and a host asks of it: load a scene, run its frames, send the app to
    /// the background and back.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 1 / 60f;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<(Object obj, float time)> toDestroy = new List<(Object, float)>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static bool loading;
        static int frame;

        /// <summary>
        /// Starts a new scene: the old one's objects are gone, PlayerPrefs are read again and the
        /// game's static fields start empty, as after Unity's domain reload. Objects made until
        /// Load are the scene's, and wake together then.
        /// </summary>
        public static void Reset(Assembly game)
        {
            foreach (GameObject g in objects)
                g.destroyed = true;
            objects = new List<GameObject>();
            toDestroy.Clear();
            coroutines.Clear();
            touching.Clear();
            Time.timeScale = 1;
            Time.time = Time.realtimeSinceStartup = 0;
            Input.held = Input.heldBefore = false;
            Input.keysDown.Clear();
            AudioListener.volume = 1;
            AudioSource.heard.Clear();
            RenderSettings.fog = true;
            PlayerPrefs.Load();
            // Static fields that are not readonly go to zero or null rather than to their
            // initializers, which a Unity domain reload would run again; readonly ones keep their
            // values.
            foreach (FieldInfo f in game.GetTypes().Where(t => !t.ContainsGenericParameters)
                         .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                         .Where(f => !f.IsInitOnly && !f.IsLiteral))
                f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            loading = true;
        }

        /// <summary>Marks a hierarchy as a prefab: an asset that never runs; only its copies do.</summary>
        public static GameObject Asset(GameObject root)
        {
            root.asset = true;
            foreach (Transform child in root.transform.children)
                Asset(child.gameObject);
            return root;
        }

        /// <summary>Ends the scene's loading: every active object wakes, in the order it was made.</summary>
        public static void Load()
        {
            loading = false;
            foreach (GameObject g in objects.ToList())
                if (g.transform.parent == null)
                    Awaken(g);
        }

        internal static void Awaken(GameObject g)
        {
            if (loading || g.asset || g.destroyed || !g.activeInHierarchy)
                return;
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
                if (!b.awoken)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                }
            foreach (Transform child in g.transform.children.ToList())
                Awaken(child.gameObject);
        }

        static void Send(Component c, string message, params object[] args)
        {
            c.messages ??= new Dictionary<string, MethodInfo>();
            if (!c.messages.TryGetValue(message, out MethodInfo m))
                c.messages[message] = m = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                m?.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                // As in Unity, a script's exception is logged and the frame goes on.
                Debug.Log(e.InnerException);
            }
        }

        static bool Runs(MonoBehaviour b) => b && b.awoken && b.enabled && b.gameObject.activeInHierarchy;

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine, frame = frame };
            if (routine.MoveNext())
                coroutines.Add(c);
            return c;
        }

        /// <summary>
        /// One frame: Start for new scripts, trigger contacts, Update, coroutines, then what was
        /// destroyed goes, with OnDestroy to its scripts.
        /// </summary>
        public static void Frame()
        {
            frame++;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += FrameTime;
            List<MonoBehaviour> scripts = objects.Where(g => !g.asset && !g.destroyed).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour b in scripts)
                if (Runs(b) && !b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            Triggers();
            // No FixedUpdate or LateUpdate is sent, nor any OnTriggerStay or OnTriggerExit.
            foreach (MonoBehaviour b in scripts)
                if (Runs(b) && b.started)
                    Send(b, "Update");
            // Only WaitForSecondsRealtime holds a coroutine back. Any other yielded value,
            // including a nested coroutine or IEnumerator, resumes it on the next frame, where
            // Unity would wait for the nested one to finish.
            foreach (Coroutine c in coroutines.ToList())
            {
                // A coroutine also ends when its script is disabled, since Runs checks enabled; in
                // Unity only deactivating the object or destroying the script stops it.
                if (!Runs(c.owner))
                    coroutines.Remove(c);
                else if (c.frame < frame && !(c.routine.Current is WaitForSecondsRealtime w && w.keepWaiting) && !c.routine.MoveNext())
                    coroutines.Remove(c);
            }
            Input.heldBefore = Input.held;
            Input.keysDown.Clear();
            foreach ((Object obj, float time) in toDestroy.ToList())
                if (time <= Time.time)
                {
                    toDestroy.Remove((obj, time));
                    Remove(obj);
                }
        }

        static void Remove(Object obj)
        {
            if (obj is GameObject g)
            {
                foreach (Transform child in g.transform.children.ToList())
                    Remove(child.gameObject);
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
                    Remove(b);
                g.transform.parent?.children.Remove(g.transform);
                objects.Remove(g);
            }
            else if (obj is MonoBehaviour b && b.awoken && !b.destroyed)
                Send(b, "OnDestroy");
            obj.destroyed = true;
        }

        /// <summary>OnTriggerEnter to both sides when two colliders' boxes start to overlap.</summary>
        static void Triggers()
        {
            // Any two overlapping colliders are paired, including two on the same object, without
            // the trigger flag and Rigidbody that Unity requires, and rotated boxes overlap as
            // their axis-aligned world boxes.
            List<(Collider c, Bounds b)> colliders = Object.FindObjectsOfType<Collider>().Select(c => (c, c.bounds)).ToList();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                    if (colliders[i].b.Intersects(colliders[j].b))
                        now.Add((colliders[i].c, colliders[j].c));
            foreach ((Collider a, Collider b) in now.Where(p => !touching.Contains(p)).ToList())
            {
                foreach (MonoBehaviour s in a.gameObject.components.OfType<MonoBehaviour>().ToList())
                    if (Runs(s) && b) Send(s, "OnTriggerEnter", b);
                foreach (MonoBehaviour s in b.gameObject.components.OfType<MonoBehaviour>().ToList())
                    if (Runs(s) && a) Send(s, "OnTriggerEnter", a);
            }
            touching = now;
        }

        /// <summary>OnApplicationPause to every running script, as when the app is sent to or back from the background.</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in objects.Where(g => !g.asset).SelectMany(g => g.components).OfType<MonoBehaviour>().Where(Runs).ToList())
                Send(b, "OnApplicationPause", paused);
        }

        /// <summary>Instantiate: copies the hierarchy and its fields, references into the copy pointing at the copy; the copy then wakes.</summary>
        internal static GameObject Clone(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            bool wasLoading = loading;
            loading = true;
            GameObject copy = Copy(original, null, map);
            // Every instance field of each script is copied, private and unserialized ones too,
            // while Unity's Instantiate copies only serialized fields. References other than Unity
            // objects and lists of them, such as arrays, are shared with the original rather than
            // copied.
            foreach (KeyValuePair<Object, Object> pair in map)
                for (Type t = pair.Key.GetType(); pair.Key is Component && t != typeof(Component) && t != typeof(Transform) && t != typeof(RectTransform); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
            copy.name = original.name + "(Clone)";
            loading = wasLoading;
            Awaken(copy);
            return copy;
        }

        static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject g = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            g.tag = source.tag;
            g.activeSelfValue = source.activeSelfValue;
            map[source] = g;
            map[source.transform] = g.transform;
            g.transform.SetParent(parent, false);
            g.transform.localPosition = source.transform.localPosition;
            g.transform.localRotation = source.transform.localRotation;
            g.transform.localScale = source.transform.localScale;
            if (source.transform is RectTransform rt)
                ((RectTransform)g.transform).sizeDelta = rt.sizeDelta;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
                map[c] = g.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            foreach (Transform child in source.transform.children)
                Copy(child.gameObject, g.transform, map);
            return g;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
                return map.TryGetValue(o, out Object copy) ? copy : o;
            if (value is IList list && value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }
}
