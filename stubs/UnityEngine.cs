// Stand-in for the parts of the Unity engine (UnityEngine) that the game's scripts call: objects and
// components with their life cycle, the frame loop, coroutines, input, rays against sphere colliders,
// animator parameters, silent audio clips and materials. It draws and plays nothing. Engine, the
// scene list, Resources.Put and Input's Press, Release, SetAxis and Clear are for the host that
// plays the engine's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o && this == o;
        public override int GetHashCode() => base.GetHashCode();

        public static Object Instantiate(Object original) => Instantiate(original, null);

        /// <summary>
        /// Only a GameObject can be copied here; Unity can also instantiate a component, which this
        /// cast rejects.
        /// </summary>
        public static Object Instantiate(Object original, Transform parent) => Copy((GameObject)original, parent).Wake();

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            GameObject copy = Copy((GameObject)original, parent);
            copy.transform.position = position;
            copy.transform.localRotation = rotation;
            return copy.Wake();
        }

        /// <summary>
        /// This stub destroys at once, and the destroyed objects leave the scene list immediately;
        /// Unity waits until the end of the frame. A component passed here fails the cast, whereas
        /// Unity would remove just that component.
        /// </summary>
        public static void Destroy(Object obj)
        {
            var g = (GameObject)obj;
            g.transform.parent = null;
            foreach (GameObject o in g.Tree())
            {
                o.destroyed = true;
                o.components.ForEach(c => c.destroyed = true);
            }
            Engine.scene.RemoveAll(o => o.destroyed);
        }

        // Copies the whole hierarchy: references to objects inside it point at the copies, and the
        // copy shares no array, list, dictionary, material or event with the original.
        static GameObject Copy(GameObject original, Transform parent)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            foreach (GameObject g in original.Tree())
            {
                map[g] = g.MemberwiseClone();
                foreach (Component c in g.components)
                {
                    map[c] = c.MemberwiseClone();
                }
            }
            foreach (object copy in map.Values)
            {
                for (Type t = copy.GetType(); t != null; t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!f.FieldType.IsValueType)
                        {
                            f.SetValue(copy, CopyValue(f.GetValue(copy), map));
                        }
                    }
                }
                if (copy is MonoBehaviour b)
                {
                    b.awoken = b.started = false;
                }
            }
            var root = (GameObject)map[original];
            root.name = original.name + "(Clone)";
            root.transform.parentField = null;
            root.transform.parent = parent;
            foreach (GameObject g in root.Tree())
            {
                g.inScene = true;
                Engine.scene.Add(g);
            }
            return root;
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case object mapped when map.TryGetValue(value, out mapped):
                    return mapped;
                case Material m:
                    return new Material { name = m.name, color = m.color };
                case Events.UnityEvent e:
                    return e.Copy();
                case Dictionary<string, object> d:
                    return new Dictionary<string, object>(d);
                case Array a:
                    var array = (Array)a.Clone();
                    for (int i = 0; i < a.Length; i++)
                    {
                        array.SetValue(CopyValue(a.GetValue(i), map), i);
                    }
                    return array;
                case IList l:
                    var list = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object o in l)
                    {
                        list.Add(CopyValue(o, map));
                    }
                    return list;
                default:
                    return value;
            }
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool inScene = true;

        public GameObject(string name)
        {
            this.name = name;
            Engine.scene.Add(this);
            transform = new Transform { gameObject = this };
            components.Add(transform);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// This stub only runs a pending Awake; Unity also calls OnEnable or OnDisable when the
        /// active state changes.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
            Wake();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            Wake();
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.scene.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

        internal List<GameObject> Tree()
        {
            var list = new List<GameObject> { this };
            foreach (Transform child in transform.children)
            {
                list.AddRange(child.gameObject.Tree());
            }
            return list;
        }

        // Awake runs once, the first time a component is active in the hierarchy of the scene.
        internal GameObject Wake()
        {
            foreach (GameObject g in Tree().Where(g => g.inScene && g.activeInHierarchy))
            {
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
                {
                    b.awoken = true;
                    Engine.Call(b, "Awake");
                }
            }
            return this;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default;
        }

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => gameObject.Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation;
        /// <summary>
        /// A plain field here, unrelated to localRotation; in Unity forward is derived from the
        /// rotation.
        /// </summary>
        public Vector3 forward = new Vector3(0, 0, 1);
        internal Transform parentField;
        internal List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get => parentField;
            set
            {
                parentField?.children.Remove(this);
                parentField = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            // Adds parent offsets only; Unity also applies parent rotation and scale.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    // The frame loop: Start once before a behaviour's first Update, Update while it is enabled and
    // active, then the coroutines.
    public static class Engine
    {
        public static readonly List<GameObject> scene = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static int frame;

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public double resumeAt;
            public int frame;
        }

        public static void Frame(float seconds)
        {
            frame++;
            Time.deltaTime = seconds * Time.timeScale;
            Time.now += Time.deltaTime;
            List<MonoBehaviour> live = scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
            foreach (MonoBehaviour b in live.Where(b => !b.started).ToList())
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (MonoBehaviour b in live.Where(b => b != null && b.enabled && b.gameObject.activeInHierarchy))
            {
                Call(b, "Update");
            }
            foreach (Routine r in routines.ToList())
            {
                if (r.owner == null || !r.owner.gameObject.activeInHierarchy)
                {
                    routines.Remove(r);
                }
                else if (r.frame < frame && Time.now >= r.resumeAt - 1e-6)
                {
                    Resume(r);
                }
            }
            Input.EndFrame();
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var r = new Routine { owner = owner, body = body };
            routines.Add(r);
            Resume(r);
        }

        // Runs the coroutine to its next yield: null waits a frame, WaitForSeconds waits scaled time.
        static void Resume(Routine r)
        {
            if (!r.body.MoveNext())
            {
                routines.Remove(r);
                return;
            }
            r.frame = frame;
            r.resumeAt = r.body.Current is WaitForSeconds w ? Time.now + w.seconds : 0;
        }

        // Calls a life-cycle method, private ones too; an exception is logged and play goes on.
        internal static void Call(object target, string method)
        {
            try
            {
                target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                    ?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
        }
    }

    public static class Time
    {
        public static float deltaTime;
        public static float timeScale = 1;
        internal static double now;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static Object Load(string path) => assets.GetValueOrDefault(path);

        // Takes the object and its hierarchy out of the scene and keeps it, active, as an asset.
        public static void Put(string path, GameObject asset)
        {
            asset.Tree().ForEach(g => g.inScene = false);
            Engine.scene.RemoveAll(g => !g.inScene);
            asset.active = true;
            assets[path] = asset;
        }
    }

    public enum KeyCode { Alpha1, Alpha2, E, F, R, Escape, LeftShift, Mouse0, Mouse1 }

    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition;

        public static bool GetKeyDown(KeyCode key) => down.Contains(key.ToString());
        public static bool GetKeyUp(KeyCode key) => up.Contains(key.ToString());
        public static bool GetMouseButton(int button) => held.Contains("Mouse" + button);
        public static bool GetMouseButtonDown(int button) => down.Contains("Mouse" + button);
        public static bool GetMouseButtonUp(int button) => up.Contains("Mouse" + button);
        public static bool GetButtonDown(string buttonName) => down.Contains(buttonName);
        /// <summary>
        /// An axis never set gives 0 here; Unity throws an ArgumentException for an axis name that
        /// is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);

        // button: a KeyCode name or a virtual button such as "Jump"; down and up last one frame.
        public static void Press(string button)
        {
            held.Add(button);
            down.Add(button);
        }

        public static void Release(string button)
        {
            held.Remove(button);
            up.Add(button);
        }

        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        public static void Clear()
        {
            held.Clear();
            axes.Clear();
            EndFrame();
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
        }
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public float magnitude => MathF.Sqrt(Dot(this, this));
        public Vector3 normalized => magnitude > 0 ? this * (1 / magnitude) : default;
    }

    public struct Quaternion
    {
        public static Quaternion identity => default;
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color red => new Color(1, 0, 0, 1);
        public static Color green => new Color(0, 1, 0, 1);
        public static Color blue => new Color(0, 0, 1, 1);
    }

    public record struct Ray(Vector3 origin, Vector3 direction);

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public class Collider : Behaviour { }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
    }

    public class CharacterController : Collider { }

    public static class Physics
    {
        // The nearest enabled sphere collider on an active object that the ray enters within
        // maxDistance; one that the ray starts inside is not hit.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            foreach (SphereCollider c in Engine.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<SphereCollider>()))
            {
                Vector3 o = ray.origin - (c.transform.position + c.center);
                float b = Vector3.Dot(o, ray.direction), outside = Vector3.Dot(o, o) - c.radius * c.radius;
                float t = -b - MathF.Sqrt(b * b - outside);
                if (c.enabled && outside > 0 && t >= 0 && t <= maxDistance && (hitInfo.collider == null || t < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { collider = c, point = ray.origin + ray.direction * t, distance = t };
                }
            }
            return hitInfo.collider != null;
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        /// <summary>
        /// The screen position is ignored and the ray always leaves the camera along forward; Unity
        /// maps the given point on the screen.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position) => new Ray(transform.position, transform.forward);
    }

    public class Animator : Behaviour
    {
        public Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        /// <summary>
        /// The trigger stays true until something clears it; Unity resets a trigger once a
        /// transition uses it.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = true;
        public bool GetBool(string name) => Get<bool>(name);
        public int GetInteger(string name) => Get<int>(name);
        public float GetFloat(string name) => Get<float>(name);
        T Get<T>(string name) => parameters.TryGetValue(name, out object v) ? (T)v : default;
    }

    public class AudioClip : Object
    {
        public float length;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying;

        /// <summary>
        /// isPlaying is never cleared in this stub, whereas Unity's turns false when the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public class Material : Object
    {
        public Color color;
    }

    public class MeshRenderer : Component
    {
        public Material material = new Material();
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Application
    {
        public static event Action quitting;

        /// <summary>
        /// Only raises quitting and returns, so play carries on until the caller checks it; Unity's
        /// player closes the application.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0) { }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }
}
