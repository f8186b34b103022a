// Stand-in for the Unity engine (UnityEngine): only the members that the game's scripts and the
// host's scenes call. It is not Unity; Engine at the bottom runs the frames that Unity would run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in the engine, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) =>
            ReferenceEquals(a, null) || a.destroyed ? ReferenceEquals(b, null) || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Destruction here takes effect at once. Unity destroys the object only after the current
        /// Update loop, so it stays usable until then.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is Component component)
            {
                component.destroyed = true;
                component.gameObject.components.Remove(component);
            }
            else if (obj is GameObject gameObject)
            {
                gameObject.destroyed = true;
                Engine.objects.Remove(gameObject);
                foreach (Transform child in gameObject.transform.children.ToList()) Destroy(child.gameObject);
                foreach (Component c in gameObject.components) c.destroyed = true;
            }
        }

        public static void DontDestroyOnLoad(Object obj) =>
            (obj as GameObject ?? ((Component)obj).gameObject).keptOnLoad = true;

        /// <summary>
        /// Only a GameObject original works here, the rotation is ignored and no child objects are
        /// copied. Unity's Instantiate also clones components and whole hierarchies.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject prefab = original as GameObject;
            GameObject copy = new GameObject(prefab.name) { tag = prefab.tag };
            copy.components.Clear();
            foreach (Component c in prefab.components) copy.components.Add(c.CopyTo(copy));
            copy.transform.position = position;
            foreach (MonoBehaviour script in copy.components.OfType<MonoBehaviour>()) Engine.Send(script, "Awake");
            return copy as T;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool activeSelf = true, keptOnLoad;
        public string tag = "Untagged";

        // A prefab (inScene false) is kept out of the scene until it is instantiated.
        public GameObject(string name, bool inScene = true)
        {
            this.name = name;
            AddComponent<Transform>();
            if (inScene) Engine.objects.Add(this);
        }

        public Transform transform => GetComponent<Transform>();
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() where T : Component =>
            GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

        public void SetActive(bool value) => activeSelf = value;
        public bool CompareTag(string value) => tag == value;

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component CopyTo(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        internal Transform parent;
        internal List<Transform> children = new List<Transform>();

        /// <summary>
        /// A null parent throws here, while Unity makes the object a root. The child also stays in
        /// its old parent's list of children.
        /// </summary>
        public void SetParent(Transform value)
        {
            parent = value;
            value.children.Add(this);
        }

        public void Translate(float x, float y, float z) => position = new Vector3(position.x + x, position.y + y, position.z + z);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
    }

    public class Rigidbody2D : Component { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    // A box of width and height around the object's position; every collider is a trigger here.
    public class Collider2D : Behaviour
    {
        public float width = 1, height = 1;
    }

    public class Canvas : Behaviour { }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public static class AudioListener
    {
        public static bool pause;
    }

    public class AudioSource
    {
        // There is no speaker: a sound that plays is printed.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            if (!AudioListener.pause) Debug.Log("Sound: " + clip.name);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        // Approximate, as the engine's.
        public static bool operator ==(Vector3 a, Vector3 b) =>
            (a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z) < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object other) => other is Vector3 v && this == v;
        public override int GetHashCode() => 0;
        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
    }

    public struct Quaternion
    {
        public static Quaternion identity;
    }

    /// <summary>
    /// Values live only in memory for this run; Unity's PlayerPrefs keeps them on disk between
    /// runs.
    /// </summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> values = new Dictionary<string, object>();

        public static void SetString(string key, string value) => values[key] = value;
        public static string GetString(string key) => values.TryGetValue(key, out object v) && v is string s ? s : "";
        public static void SetInt(string key, int value) => values[key] = value;
        public static int GetInt(string key) => values.TryGetValue(key, out object v) && v is int i ? i : 0;
    }

    public enum RuntimePlatform { Android, IPhonePlayer }

    public static class Application
    {
        public static string persistentDataPath;
        /// <summary>
        /// Platform and identifier are fixed here on every machine. Unity reports the running
        /// platform and the build's own identifier.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static string identifier = "com.example.game";
        public static int targetFrameRate;

        public static void OpenURL(string url) => Debug.Log("Open URL: " + url);

        public static void Quit()
        {
            Debug.Log("Quit");
            Engine.quit = true;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount;
    }

    public static class Handheld
    {
        public static void Vibrate() => Debug.Log("Vibrate");
    }

    public enum TouchPhase { Began }

    public struct Touch
    {
        public TouchPhase phase;
    }

    public enum KeyCode { Escape }

    // Holds the touches and keys that the host feeds for one frame.
    public static class Input
    {
        internal static List<Touch> touchList = new List<Touch>();
        internal static List<KeyCode> keysDown = new List<KeyCode>();

        public static int touchCount => touchList.Count;
        public static Touch[] touches => touchList.ToArray();
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public static class Time
    {
        public static float timeScale = 1;
        /// <summary>
        /// Every frame lasts exactly 1/60 of a second times timeScale here; Unity measures the real
        /// time of each frame.
        /// </summary>
        public static float deltaTime => Engine.FrameTime * timeScale;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class WaitForSeconds
    {
        /// <summary>
        /// The seconds are ignored here; in Unity, a coroutine that yields this object waits that
        /// long in scaled time.
        /// </summary>
        public WaitForSeconds(float seconds) { }
    }

    public static class Social
    {
        public static ISocialPlatform Active;
        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
    }

    // The engine's part: the scene's objects, the scene builders that the host registers, and the frame.
    internal static class Engine
    {
        internal const float FrameTime = 1f / 60;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string scene, nextScene;
        internal static bool quit;
        // What a stand-in service answers at the start of the next frame.
        internal static Action later;
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        // An exception in a script is printed and the game goes on, as in the engine.
        internal static void Safely(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.Log("Exception: " + e.GetType().FullName + ": " + e.Message); }
        }

        internal static void Send(MonoBehaviour script, string message, params object[] args)
        {
            MethodInfo method = script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null) Safely(() => method.Invoke(script, BindingFlags.DoNotWrapExceptions, null, args, null));
        }

        internal static void SendToObject(GameObject target, string message, params object[] args)
        {
            foreach (MonoBehaviour script in target.components.OfType<MonoBehaviour>().ToList())
                if (script != null && script.enabled) Send(script, message, args);
        }

        static void SendToAll(string message)
        {
            foreach (GameObject target in objects.ToList())
                if (target != null && target.activeInHierarchy) SendToObject(target, message);
        }

        static void StartAll()
        {
            foreach (MonoBehaviour script in objects.ToList().Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList())
            {
                if (script.started || script.destroyed) continue;
                script.started = true;
                Send(script, "Start");
            }
        }

        // Every object leaves but those kept on load; the scene's builder makes the new ones.
        internal static void Load(string name)
        {
            nextScene = null;
            foreach (GameObject o in objects.Where(o => !o.keptOnLoad).ToList()) Object.Destroy(o);
            List<GameObject> kept = objects.ToList();
            scene = name;
            scenes[name]();
            foreach (GameObject o in objects.Except(kept).ToList()) SendToObject(o, "Awake");
            StartAll();
        }

        internal static void Frame()
        {
            Action answers = later;
            later = null;
            if (answers != null) Safely(answers);
            StartAll();
            // FixedUpdate runs exactly once each frame here. Unity runs it on its own fixed time
            // step, which may give none or several calls in a frame.
            SendToAll("FixedUpdate");
            Triggers();
            SendToAll("Update");
            Input.touchList.Clear();
            Input.keysDown.Clear();
            if (nextScene != null) Load(nextScene);
        }

        // OnTriggerEnter2D goes to both objects when two boxes start to overlap.
        static void Triggers()
        {
            List<Collider2D> colliders = objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Collider2D>()).Where(c => c != null).ToList();
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Vector3 p = a.transform.position, q = b.transform.position;
                    if (Math.Abs(p.x - q.x) < (a.width + b.width) / 2 && Math.Abs(p.y - q.y) < (a.height + b.height) / 2) now.Add((a, b));
                }
            foreach ((Collider2D a, Collider2D b) in now.Except(touching).ToList())
            {
                if (a != null && b != null) SendToObject(a.gameObject, "OnTriggerEnter2D", b);
                if (a != null && b != null) SendToObject(b.gameObject, "OnTriggerEnter2D", a);
            }
            touching = now;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Takes effect at the end of the frame.
        public static void LoadScene(string name) => Engine.nextScene = name;
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, System.Action<bool> callback);
        void ShowLeaderboardUI();
    }

    public interface ILocalUser
    {
        void Authenticate(System.Action<bool> callback);
    }
}
