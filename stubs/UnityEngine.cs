// Stand-in for the Unity engine, which cannot run here: only the members the game's scripts and the
// host example call, enough to run a scene of blank objects. It draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float sqrMagnitude => x * x + y * y + z * z;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion Euler(Vector3 euler) => new Quaternion { eulerAngles = euler };
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float timeSinceLevelLoad { get; internal set; }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> values = new Dictionary<string, int>();

        /// <summary>
        /// Values live only in this process's memory, unlike Unity, which keeps PlayerPrefs between
        /// runs; an unset key gives 0 in both.
        /// </summary>
        public static int GetInt(string key) => values.GetValueOrDefault(key);

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }
    }

    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject clone = new GameObject(original.name + "(Clone)") { tag = original.tag };
            clone.components = original.components.Select(c => c.CloneTo(clone)).ToList();
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return clone;
        }

        public static void Destroy(GameObject obj)
        {
            // Removal here happens at once, unlike Unity, where destruction waits until after the
            // current Update loop.
            if (SceneManager.scene.Remove(obj))
            {
                foreach (MonoBehaviour behaviour in obj.components.OfType<MonoBehaviour>())
                    behaviour.Call("OnDestroy");
            }
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            SceneManager.scene.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public void SetActive(bool value)
        {
            // Only the flag changes here, while Unity also sends OnEnable or OnDisable to the
            // object's scripts.
            activeSelf = value;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        /// <summary>
        /// A tag that was never defined gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            SceneManager.Active().Where(o => o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component CloneTo(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    // Every collider here is a sphere.
    public class Collider : Component
    {
        public float radius = 0.5f;
        public bool isTrigger;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public static void print(object message)
        {
            Console.WriteLine(message);
        }

        // An engine message such as Start: like Unity's, it reaches private methods by name.
        internal void Call(string method, params object[] args)
        {
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static List<GameObject> scene = new List<GameObject>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        // The stand-in's own, not Unity's: with no scene files, the host registers each scene's builder.
        public static Dictionary<string, Action> builders = new Dictionary<string, Action>();

        // The stand-in's own: the ad service's answers, run on the next frame.
        internal static List<Action> nextFrame = new List<Action>();

        public static void LoadScene(string sceneName)
        {
            foreach (GameObject obj in scene.ToArray())
                Object.Destroy(obj);
            touching.Clear();
            Time.timeSinceLevelLoad = 0;
            builders[sceneName]();
            StartAll();
        }

        internal static IEnumerable<GameObject> Active() => scene.Where(o => o.activeSelf).ToArray();

        static MonoBehaviour[] Behaviours() => Active().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray();

        static void StartAll()
        {
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
        }

        // The stand-in's own frame step, not Unity's: Start where due, ad answers, Update, then the
        // bodies move by the scaled dt and triggers fire.
        public static void Frame(float dt)
        {
            StartAll();
            Action[] answers = nextFrame.ToArray();
            nextFrame.Clear();
            foreach (Action answer in answers)
                answer();

            float scaled = dt * Time.timeScale;
            Time.timeSinceLevelLoad += scaled;
            foreach (MonoBehaviour behaviour in Behaviours())
                behaviour.Call("Update");
            foreach (Rigidbody body in Active().Select(o => o.GetComponent<Rigidbody>()).Where(b => b != null))
                body.transform.position = body.transform.position + body.velocity * scaled;

            Collider[] colliders = Active().SelectMany(o => o.components.OfType<Collider>()).ToArray();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    float reach = a.radius + b.radius;
                    // A pair fires here with no Rigidbody on either side, unlike Unity, which
                    // sends trigger messages only when one of the two has a Rigidbody;
                    // OnTriggerStay and OnTriggerExit are never sent.
                    if ((a.isTrigger || b.isTrigger) && (a.transform.position - b.transform.position).sqrMagnitude < reach * reach)
                        now.Add((a, b));
                }
            foreach ((Collider a, Collider b) in now.Where(pair => !touching.Contains(pair)))
            {
                Enter(a, b);
                Enter(b, a);
            }
            touching = now;
        }

        static void Enter(Collider self, Collider other)
        {
            foreach (MonoBehaviour behaviour in self.gameObject.components.OfType<MonoBehaviour>())
                behaviour.Call("OnTriggerEnter", other);
        }
    }
}
