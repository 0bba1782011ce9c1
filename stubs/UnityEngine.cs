// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement), not a rebuild of it:
// an in-memory scene of GameObjects and components with only the members that the game's scripts
// and the console host call. Nothing is rendered, simulated or heard; Engine.RunFrame plays a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Here only a null reference counts as false, whereas Unity also treats a destroyed object
        /// as false.
        /// </summary>
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null);
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> _roots = new List<GameObject>();
        internal readonly List<Component> _components = new List<Component>();
        bool _activeSelf = true;

        public string tag = "Untagged";
        public Transform transform { get; }

        /// <summary>As in Unity, a RectTransform among the components takes the Transform's place.</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)AddComponent(components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform));
            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                AddComponent(type);
            }
            _roots.Add(this);
        }

        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// This only sets the flag; unlike Unity, no OnEnable or OnDisable is sent.
        /// </summary>
        public void SetActive(bool value) => _activeSelf = value;

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            _components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() =>
            Tree(this).Where(g => g.activeInHierarchy).SelectMany(g => g._components.OfType<T>()).ToArray();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T found)
                {
                    return found;
                }
            }
            return default;
        }

        /// <summary>A name, or a path "A/B" whose first part may stand anywhere; active objects only.</summary>
        public static GameObject Find(string name)
        {
            string first = name.Split('/')[0];
            foreach (var g in SceneObjects().Where(g => g.activeInHierarchy && g.name == first))
            {
                var found = first.Length == name.Length ? g.transform : g.transform.Find(name.Substring(first.Length + 1));
                if (found != null && found.gameObject.activeInHierarchy)
                {
                    return found.gameObject;
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag) =>
            SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);

        public void SendMessage(string methodName, object value = null) => SendMessage(methodName, value, true);

        internal void SendMessage(string methodName, object value, bool requireReceiver)
        {
            bool received = false;
            foreach (var behaviour in _components.OfType<MonoBehaviour>().ToList())
            {
                received |= Engine.Invoke(behaviour, methodName, value);
            }
            if (!received && requireReceiver)
            {
                Console.WriteLine($"SendMessage {methodName} has no receiver on {name}");
            }
        }

        internal static IEnumerable<GameObject> SceneObjects() => _roots.ToList().SelectMany(Tree);

        static IEnumerable<GameObject> Tree(GameObject root) =>
            new[] { root }.Concat(root.transform._children.SelectMany(c => Tree(c.gameObject)));
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { _owner = this, _routine = routine };
            if (routine.MoveNext())
            {
                Engine._coroutines.Add(coroutine);
            }
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) => Engine._coroutines.Remove(routine);
    }

    public class Coroutine
    {
        internal MonoBehaviour _owner;
        internal IEnumerator _routine;
    }

    public class WaitForSeconds
    {
        internal readonly float _until;
        public WaitForSeconds(float seconds) => _until = Time.time + seconds;
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float _until;
        public WaitForSecondsRealtime(float seconds) => _until = Time.unscaledTime + seconds;
    }

    public class Transform : Component
    {
        internal readonly List<Transform> _children = new List<Transform>();
        Transform _parent;

        /// <summary>World values; a child does not follow its parent, since nothing here moves.</summary>
        public Vector3 position;
        public Vector3 eulerAngles;

        public Transform parent
        {
            get => _parent;
            set
            {
                if (_parent == null) GameObject._roots.Remove(gameObject); else _parent._children.Remove(this);
                _parent = value;
                if (value == null) GameObject._roots.Add(gameObject); else value._children.Add(this);
            }
        }

        public int childCount => _children.Count;

        public Transform GetChild(int index) => _children[index];

        /// <summary>A child by name or by path "A/B", inactive ones included.</summary>
        public Transform Find(string path)
        {
            Transform found = this;
            foreach (var part in path.Split('/'))
            {
                found = found?._children.FirstOrDefault(c => c.name == part);
            }
            return found;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : zero;

        public static Vector3 operator *(Vector3 v, float d) => new Vector3(v.x * d, v.y * d, v.z * d);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
    }

    public enum ShadowProjection { CloseFit }

    public static class QualitySettings
    {
        public static ShadowProjection shadowProjection { get; set; }
    }

    /// <summary>Kept in memory for the process only.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> _ints = new Dictionary<string, int>();

        public static int GetInt(string key) => _ints.TryGetValue(key, out int value) ? value : 0;
        public static void SetInt(string key, int value) => _ints[key] = value;
        public static void DeleteAll() => _ints.Clear();
    }

    public class AudioClip : Object { }
    public class Mesh : Object { }
    public class Material : Object { }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Play sets isPlaying for good and PlayOneShot does nothing, whereas in Unity isPlaying
        /// turns false when the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void PlayOneShot(AudioClip oneShot) { }
    }

    public class SkinnedMeshRenderer : Component
    {
        public Mesh sharedMesh;
        public Material sharedMaterial;
    }

    public enum ForceMode { Impulse }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;

        /// <summary>An impulse on a body of mass 1: the velocity changes at once by the force.</summary>
        public void AddForce(Vector3 force, ForceMode mode) => velocity = velocity + force;
    }

    public class SphereCollider : Behaviour { }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// The withChildren argument is ignored, and isPlaying stays true once it is set, unlike
        /// Unity's, which turns false when the particles finish.
        /// </summary>
        public void Play(bool withChildren) => isPlaying = true;
    }

    public class Collision
    {
        public Collision(GameObject gameObject) => this.gameObject = gameObject;
        public GameObject gameObject { get; }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class HideInInspector : Attribute { }

    /// <summary>The engine's player loop: the host calls RunFrame once a frame.</summary>
    public static class Engine
    {
        internal static readonly List<Coroutine> _coroutines = new List<Coroutine>();

        /// <summary>
        /// A frame here only starts behaviours, steps tweens and resumes coroutines; unlike Unity,
        /// no Update, FixedUpdate or LateUpdate is ever sent.
        /// </summary>
        public static void RunFrame(float seconds)
        {
            StartBehaviours();
            Time.unscaledTime += seconds;
            Time.time += seconds * Time.timeScale;
            DG.Tweening.DOTween.Step(seconds * Time.timeScale, seconds);
            foreach (var coroutine in _coroutines.ToList())
            {
                if (!_coroutines.Contains(coroutine) || !IsDue(coroutine._routine.Current)) continue;
                if (!coroutine._owner.gameObject.activeInHierarchy || !coroutine._routine.MoveNext())
                {
                    _coroutines.Remove(coroutine);
                }
            }
            // The new scene's behaviours start at once, as Unity wakes a scene when it loads.
            if (SceneManagement.SceneManager.LoadPending())
            {
                _coroutines.Clear();
                DG.Tweening.DOTween.Clear();
                StartBehaviours();
            }
        }

        static bool IsDue(object wait) => wait switch
        {
            WaitForSeconds w => Time.time >= w._until,
            WaitForSecondsRealtime w => Time.unscaledTime >= w._until,
            _ => true,
        };

        static void StartBehaviours()
        {
            foreach (var behaviour in GameObject.SceneObjects().SelectMany(g => g._components.OfType<MonoBehaviour>()).ToList())
            {
                if (!behaviour._started && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour._started = true;
                    Invoke(behaviour, "Start", null);
                }
            }
        }

        /// <summary>Calls the behaviour's method of that name, public or not, as Unity's messages do.</summary>
        internal static bool Invoke(MonoBehaviour behaviour, string methodName, object value)
        {
            var method = behaviour.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null,
                method.GetParameters().Length == 0 ? null : new[] { value }, null);
            return method != null;
        }

        /// <summary>Sends a message to every active object of the scene, where it has a receiver.</summary>
        internal static void Broadcast(string methodName)
        {
            foreach (var g in GameObject.SceneObjects().Where(g => g.activeInHierarchy).ToList())
            {
                g.SendMessage(methodName, null, false);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }

        public GameObject[] GetRootGameObjects() => GameObject._roots.ToArray();
    }

    public static class SceneManager
    {
        /// <summary>Builds the named scene's objects; the host sets it, since no scene files exist.</summary>
        public static Action<string> loader;
        static string _activeScene = "", _pendingScene;

        public static Scene GetActiveScene() => new Scene { name = _activeScene };

        public static void LoadScene(string sceneName) => _pendingScene = sceneName;

        internal static bool LoadPending()
        {
            if (_pendingScene == null) return false;
            // The old objects are dropped without OnDestroy being called, unlike in Unity.
            GameObject._roots.Clear();
            _activeScene = _pendingScene;
            _pendingScene = null;
            loader(_activeScene);
            return true;
        }
    }
}
