// Stand-in for the Unity engine, which is not rebuilt here: just the engine members that the
// game's scripts call, plain enough to run them. Host.cs drives its frames and scenes.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>An active copy of the prefab in the scene, with copies of its components.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            // Only the object's own components are copied, each shallowly, and its children are
            // not copied at all. Unity's Instantiate copies the whole hierarchy, children
            // included.
            foreach (Component component in original.components)
            {
                if (component is Transform) continue;
                Component clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            return copy;
        }

        /// <summary>Takes the object and its children out of the scene.</summary>
        public static void Destroy(Object obj)
        {
            // In this stub Destroy removes the object at once and accepts only a GameObject,
            // throwing on a component. Unity defers destruction to the end of the frame and can
            // also destroy a single component.
            GameObject gameObject = (GameObject)obj;
            foreach (Transform child in gameObject.transform.children.ToArray()) Destroy(child.gameObject);
            gameObject.transform.SetParent(null);
            gameObject.inScene = false;
            Host.objects.Remove(gameObject);
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        public GameObject gameObject => this;
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Host.objects.Add(this);
        }

        /// <summary>Active only when its parents are active too.</summary>
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) { activeSelf = value; }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in components)
                if (component is T found) return found;
            return null;
        }

        /// <summary>The object's own components first, then those of its active children.</summary>
        public T[] GetComponentsInChildren<T>() where T : Component
        {
            List<T> found = new List<T>();
            CollectInChildren(found);
            return found.ToArray();
        }

        void CollectInChildren<T>(List<T> found) where T : Component
        {
            foreach (Component component in components)
                if (component is T match) found.Add(match);
            foreach (Transform child in transform.children)
                if (child.gameObject.activeSelf) child.gameObject.CollectInChildren(found);
        }

        public static GameObject Find(string name) => Host.objects.Find(o => o.name == name && o.activeInHierarchy);

        public static GameObject FindGameObjectWithTag(string tag) => Host.objects.Find(o => o.tag == tag && o.activeInHierarchy);

        public void SendMessage(string methodName) { Send(methodName); }

        public void SendMessage(string methodName, object value) { Send(methodName, value); }

        void Send(string methodName, params object[] args)
        {
            bool received = false;
            foreach (Component component in components.ToArray())
                if (component is MonoBehaviour && Host.Call(component, methodName, args)) received = true;
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Calls the method after the given seconds of scaled time.</summary>
        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Host.invokes.Add(new Host.Invocation { behaviour = this, method = methodName, due = Host.clock + time, repeatRate = repeatRate });
        }

        public void CancelInvoke(string methodName)
        {
            Host.invokes.RemoveAll(i => i.behaviour == this && i.method == methodName);
        }

        /// <summary>Runs the coroutine at once up to its first yield; Host.Frame resumes it.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Host.Resume(new Host.Routine { behaviour = this, steps = routine });
        }
    }

    public class Transform : Component
    {
        /// <summary>
        /// The position is stored on each object and does not follow its parent, unlike Unity,
        /// where moving a parent moves its children.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Transform parent { get; private set; }
        internal readonly List<Transform> children = new List<Transform>();

        public void Rotate(Vector3 eulers)
        {
            Vector3 angles = rotation.eulerAngles + eulers;
            // The Euler angles are simply added here and taken modulo 360, unlike Unity, which
            // composes the rotation as a quaternion in local space.
            rotation.eulerAngles = new Vector3(angles.x % 360f, angles.y % 360f, angles.z % 360f);
        }

        public void SetParent(Transform newParent)
        {
            if (parent != null) parent.children.Remove(this);
            parent = newParent;
            if (parent != null) parent.children.Add(this);
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 right => new Vector3(1f, 0f, 0f);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Lerp(0f, 1f, t);
        public override string ToString() => System.FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
    }

    /// <summary>Kept as Euler angles: the scripts only turn about one axis at a time.</summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public static Quaternion identity => new Quaternion();
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation
    {
        public bool allowSceneActivation = true;
        public bool isDone { get; internal set; }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        /// <summary>The frame's time times timeScale.</summary>
        public static float deltaTime { get; internal set; }
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * (t < 0f ? 0f : t > 1f ? 1f : t);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        /// <summary>From min to max - 1.</summary>
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Debug
    {
        public static void Log(object message) { System.Console.WriteLine(message); }
        public static void LogError(object message) { System.Console.WriteLine("Error: " + message); }
    }

    public enum KeyCode { None, Escape }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => key != KeyCode.None && Host.pressed == key;
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public class AudioSource : Behaviour
    {
        public bool mute;
        /// <summary>There is no sound device here.</summary>
        public void Play() { }
    }

    public class Light : Behaviour { }

    public class Collider : Component { }

    /// <summary>Kept in memory for the process.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static int GetInt(string key) => ints.TryGetValue(key, out int value) ? value : 0;
        public static void SetInt(string key, int value) { ints[key] = value; }
        public static bool HasKey(string key) => ints.ContainsKey(key);
        public static void DeleteAll() { ints.Clear(); }
    }
}
