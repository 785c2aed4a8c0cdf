// Stand-in for the Unity engine (namespace UnityEngine), written from the game's calls: the scene
// with its objects and components, the assets that Resources serves, PlayerPrefs, Input, Time, and
// the frame loop (engine.runFrame) that runs the scripts as Unity does. It does no physics and
// draws nothing. The host (the example) builds the scene, registers the assets and runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static implicit operator bool(Object obj)
        {
            return obj != null && !(obj is Component component ? component.gameObject : obj).destroyed;
        }

        /// <summary>
        /// Only a GameObject can be copied here, and any other Object throws an
        /// InvalidCastException, where Unity clones any Object. Components are copied with
        /// MemberwiseClone, so a list or array field is shared with the original, while Unity gives
        /// the clone its own.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            return ((GameObject)original).copy(null);
        }

        /// <summary>
        /// Unity destroys at the end of the current frame, but here the object and its children
        /// leave the scene and count as destroyed at once. A Component passed in is left as it is,
        /// where Unity would remove it.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                gameObject.transform.parent = null;
                gameObject.leaveScene(true);
            }
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return engine.scene.OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        public string tag;
        public readonly Transform transform = new Transform();
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform.gameObject = this;
            engine.scene.Add(this);
        }

        public T GetComponent<T>()
        {
            if (destroyed)
            {
                throw new InvalidOperationException(name + " is destroyed and still used");
            }
            // The Transform is kept outside this list, so GetComponent<Transform>() gives null
            // here, unlike Unity, which returns the object's transform.
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        /// <summary>
        /// When no script has the method, nothing happens here, while Unity's default SendMessage
        /// logs an error.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (var script in GetComponents<MonoBehaviour>())
            {
                engine.call(script, methodName);
            }
        }

        public static GameObject Find(string name)
        {
            return engine.scene.FirstOrDefault(o => o.name == name);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // No tags are declared here, so an undefined tag gives null, where Unity throws.
            return engine.scene.FirstOrDefault(o => o.tag == tag);
        }

        internal GameObject copy(Transform parent)
        {
            var clone = new GameObject(parent == null ? name + "(Clone)" : name);
            clone.tag = tag;
            clone.transform.parent = parent;
            clone.transform.localPosition = transform.localPosition;
            clone.transform.localScale = transform.localScale;
            foreach (var component in components)
            {
                clone.components.Add(component.copy(clone));
            }
            foreach (var child in transform.children)
            {
                child.gameObject.copy(clone.transform);
            }
            return clone;
        }

        internal void leaveScene(bool destroy)
        {
            destroyed |= destroy;
            engine.scene.Remove(this);
            foreach (var child in transform.children)
            {
                child.gameObject.leaveScene(destroy);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal Component copy(GameObject owner)
        {
            var copied = (Component)MemberwiseClone();
            copied.gameObject = owner;
            return copied;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            engine.step(new engine.coroutine { owner = this, routine = routine });
        }

        internal virtual void afterFrame()
        {
        }
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            // The world position is just the sum of local positions up the chain, ignoring the
            // parents' rotation and scale, which Unity applies.
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public Transform Find(string name)
        {
            // This matches only direct children by exact name, while Unity also accepts a path
            // with slashes.
            return children.FirstOrDefault(c => c.name == name);
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;
        public static readonly Vector2 zero = new Vector2(0, 0);

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0);
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }

        public override string ToString()
        {
            return FormattableString.Invariant($"({x:0.##}, {y:0.##})");
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;
        public static readonly Vector3 up = new Vector3(0, 1, 0);

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 v, float f)
        {
            return new Vector3(v.x * f, v.y * f, v.z * f);
        }

        public override string ToString()
        {
            return FormattableString.Invariant($"({x:0.##}, {y:0.##}, {z:0.##})");
        }
    }

    public struct Quaternion
    {
        public static readonly Quaternion identity = new Quaternion();
    }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezePosition = 3,
        FreezeRotation = 4
    }

    public class Rigidbody2D : Component
    {
        public float gravityScale = 1;
        public RigidbodyConstraints2D constraints;
        public bool isKinematic;
        public Vector2 velocity;

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public void AddForce(Vector2 force)
        {
            // The force goes straight into velocity, with no mass or time step, so a force of
            // 50000 gives a velocity of 50000; Unity divides by mass and applies it over a physics
            // step.
            velocity = new Vector2(velocity.x + force.x, velocity.y + force.y);
        }
    }

    public class Sprite : Object
    {
    }

    public class Renderer : Component
    {
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class ParticleSystem : Component
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        // host: registers an asset by its path; a GameObject leaves the scene to become one
        public static void add(string path, Object asset)
        {
            (asset as GameObject)?.leaveScene(false);
            assets[path] = asset;
        }

        public static Object Load(string path)
        {
            return assets.GetValueOrDefault(path);
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        public static T[] LoadAll<T>(string folder) where T : Object
        {
            return assets.Where(a => System.IO.Path.GetDirectoryName(a.Key) == folder).Select(a => a.Value).OfType<T>().ToArray();
        }
    }

    public static class PlayerPrefs
    {
        // host: what is saved, for the example to show
        public static readonly SortedDictionary<string, object> saved = new SortedDictionary<string, object>();

        public static bool HasKey(string key)
        {
            return saved.ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            return saved.TryGetValue(key, out var value) ? (int)value : 0;
        }

        public static void SetInt(string key, int value)
        {
            saved[key] = value;
        }

        public static string GetString(string key)
        {
            return saved.TryGetValue(key, out var value) ? (string)value : "";
        }

        public static void SetString(string key, string value)
        {
            saved[key] = value;
        }

        public static void DeleteKey(string key)
        {
            saved.Remove(key);
        }

        public static void DeleteAll()
        {
            saved.Clear();
        }
    }

    public static class Random
    {
        private static readonly System.Random generator = new System.Random();

        public static int Range(int min, int max)
        {
            return generator.Next(min, max);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Input
    {
        private static readonly HashSet<string> held = new HashSet<string>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static HashSet<string> thisFrame = new HashSet<string>();
        private static HashSet<string> lastFrame = new HashSet<string>();

        // host: holds or lets go of a button
        public static void setButton(string name, bool pressed)
        {
            if (pressed)
            {
                held.Add(name);
            }
            else
            {
                held.Remove(name);
            }
        }

        // host: sets an axis, -1 to 1
        public static void setAxis(string name, float value)
        {
            axes[name] = value;
        }

        internal static void nextFrame()
        {
            lastFrame = thisFrame;
            thisFrame = new HashSet<string>(held);
        }

        public static bool GetButtonDown(string name)
        {
            return thisFrame.Contains(name) && !lastFrame.Contains(name);
        }

        public static bool GetButtonUp(string name)
        {
            return lastFrame.Contains(name) && !thisFrame.Contains(name);
        }

        public static float GetAxis(string name)
        {
            return axes.GetValueOrDefault(name);
        }
    }

    // The host's frame loop, not Unity's API: runs one frame as Unity does.
    public static class engine
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        private static readonly List<coroutine> coroutines = new List<coroutine>();
        private static int frame;
        private static double clock;

        internal class coroutine
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public int frame;
            public double until;
        }

        public static void runFrame(float seconds)
        {
            frame++;
            clock += seconds;
            Time.deltaTime = seconds;
            Input.nextFrame();
            List<MonoBehaviour> starting;
            while ((starting = scripts().Where(s => !s.started).ToList()).Count > 0)
            {
                foreach (var script in starting)
                {
                    script.started = true;
                    call(script, "Start");
                }
            }
            foreach (var script in scripts())
            {
                call(script, "Update");
            }
            coroutines.RemoveAll(c => !c.owner);
            foreach (var routine in coroutines.ToList())
            {
                if (routine.owner && frame > routine.frame && clock + 1e-4 >= routine.until)
                {
                    step(routine);
                }
            }
            foreach (var script in scripts())
            {
                script.afterFrame();
            }
        }

        private static List<MonoBehaviour> scripts()
        {
            return scene.SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList();
        }

        // calls a script's method by name, as Unity calls Start, Update and messages
        internal static void call(MonoBehaviour script, string method, params object[] args)
        {
            var found = script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (!script || found == null)
            {
                return;
            }
            try
            {
                if (found.Invoke(script, args) is IEnumerator routine)
                {
                    script.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }

        internal static void step(coroutine routine)
        {
            coroutines.Remove(routine);
            try
            {
                if (!routine.routine.MoveNext())
                {
                    return;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return;
            }
            routine.frame = frame;
            routine.until = clock + ((routine.routine.Current as WaitForSeconds)?.seconds ?? 0);
            coroutines.Add(routine);
        }
    }
}
