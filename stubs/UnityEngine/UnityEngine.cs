// Stand-in for the Unity engine (UnityEngine), written from this project's calls: a plain scene of
// objects, components and positions, with the player loop's frame step. Not an engine: no rotation,
// scale, rendering, audio output or physics.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    #region Values

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height)
        {
        }
    }

    #endregion

    #region Objects

    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Copies the whole object tree that holds original, components included, and returns the
        /// copy's counterpart of original.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copies = new Dictionary<Object, Object>();
            var root = (original as Component)?.gameObject ?? original as GameObject;
            // The copy keeps the original's name, whereas Unity appends "(Clone)" to the copied
            // root's name.
            root.CopyTree(null, copies).transform.position = position;
            return (T)copies[original];
        }
    }

    public class GameObject : Object
    {
        /// <summary>
        /// Every object of the scene, in the order made.
        /// </summary>
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = Add(new Transform());
            scene.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new() => Add(new T());
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public void SetActive(bool value) => activeSelf = value;

        public static GameObject Find(string name) => scene.FirstOrDefault(o => o.activeInHierarchy && o.name == name);

        private T Add<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        internal GameObject CopyTree(Transform parent, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(name) { activeSelf = activeSelf };
            copies[this] = copy;
            copies[transform] = copy.transform;
            copy.transform.parent = parent;
            copy.transform.localPosition = transform.localPosition;
            foreach (var component in components.Skip(1))
                copies[component] = copy.Add(component.Copy());
            for (int i = 0; i < transform.childCount; i++)
                transform.GetChild(i).gameObject.CopyTree(copy.transform, copies);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.Tree()
            .Where(t => includeInactive || t.gameObject.activeInHierarchy)
            .SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();

        /// <summary>
        /// A shallow field copy: references to objects inside the copied tree still point at the
        /// originals, whereas Unity's Instantiate points them at the copies.
        /// </summary>
        internal Component Copy() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
    }

    public class Transform : Component
    {
        private readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition { get; set; }

        public Vector3 position
        {
            // Adds up parent offsets only, with no parent rotation or scale, unlike Unity.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Quaternion rotation => Quaternion.identity;

        /// <summary>
        /// Setting it keeps the world position.
        /// </summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                var world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);
        /// <summary>
        /// Adds the offset only, unlike Unity, which also applies the transform's rotation and
        /// scale.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point) => position + point;

        internal IEnumerable<Transform> Tree() => children.SelectMany(c => c.Tree()).Prepend(this);
    }

    #endregion

    #region Components

    public class Camera : Behaviour
    {
        /// <summary>
        /// Picks the first enabled camera on an active object, whereas Unity's Camera.main looks
        /// for the camera tagged MainCamera.
        /// </summary>
        public static Camera main => GameObject.scene.Where(o => o.activeInHierarchy)
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        public float orthographicSize { get; set; } = 5;
        public float aspect { get; set; } = 1;
        public float nearClipPlane { get; set; } = 0.3f;

        /// <summary>
        /// Orthographic: viewport (0,0) is the view's bottom-left corner around the camera's
        /// position, (1,1) its top-right; z is the distance from the camera.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            // Always orthographic, unlike a Unity camera, which is perspective unless orthographic
            // is set.
            var height = 2 * orthographicSize;
            return transform.position + new Vector3((position.x - 0.5f) * height * aspect, (position.y - 0.5f) * height, position.z);
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Collider2D : Behaviour
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public bool loop { get; set; }
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    #endregion

    #region Services

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        /// <summary>
        /// Kept in memory only, whereas Unity's PlayerPrefs persist between runs; a missing key
        /// gives 0, as in Unity.
        /// </summary>
        public static int GetInt(string key) => ints.GetValueOrDefault(key);
        public static void SetInt(string key, int value) => ints[key] = value;
    }

    public static class Resources
    {
        private static readonly Dictionary<string, List<GameObject>> folders = new Dictionary<string, List<GameObject>>();

        public static T[] LoadAll<T>(string path) where T : Object => folders.GetValueOrDefault(path, new List<GameObject>())
            .Select(o => o is T asset ? asset : o.GetComponent<T>()).ToArray();

        /// <summary>
        /// The host's part: puts an asset under a folder, as the editor's Assets/Resources folders
        /// hold them.
        /// </summary>
        public static void Add(string path, GameObject asset)
        {
            if (!folders.ContainsKey(path)) folders[path] = new List<GameObject>();
            folders[path].Add(asset);
        }

        internal static void Clear() => folders.Clear();
    }

    /// <summary>
    /// The host's part, as Unity's player runs the game: a new empty scene and one frame step.
    /// </summary>
    public static class PlayerLoop
    {
        /// <summary>
        /// Begins a new empty scene as on a fresh start: no objects, no assets, no saved prefs and
        /// no active social platform.
        /// </summary>
        public static void NewScene()
        {
            GameObject.scene.Clear();
            Resources.Clear();
            PlayerPrefs.ints.Clear();
            Social.Active = null;
        }

        /// <summary>
        /// Calls Start once, then Update, on each enabled MonoBehaviour of an active object.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            var scripts = GameObject.scene.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(s => s.enabled).ToList();
            foreach (var script in scripts.Where(s => !s.started))
            {
                script.started = true;
                Call(script, "Start");
            }
            foreach (var script in scripts)
                Call(script, "Update");
        }

        private static void Call(MonoBehaviour script, string method) => script.GetType()
            .GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(script, null);
    }

    #endregion
}

namespace UnityEngine.Advertisements
{
    /// <summary>
    /// Placeholder: src/ names this namespace only in a using line.
    /// </summary>
    public static class Advertisement
    {
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// Placeholder: src/ names this namespace only in a using line.
    /// </summary>
    public class Text
    {
    }
}
