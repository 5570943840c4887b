// Stand-in for the Unity engine's player loop and scene loading, the host's side of the engine
// stand-in: the host program registers how each scene is built, loads one and runs its frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 1f / 30f;
        const float Slack = 1e-4f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static string sceneName = "";
        internal static float clock;
        static int frame;
        internal static KeyCode pressed;
        static KeyCode nextKey;
        static string sceneToLoad;
        static AsyncOperation loading;

        internal class Invocation { public MonoBehaviour behaviour; public string method; public float due, repeatRate; }
        internal class Routine { public MonoBehaviour behaviour; public IEnumerator steps; public float due; public int frame; }

        /// <summary>The objects of the scene, in the order they came into it.</summary>
        public static IReadOnlyList<GameObject> Objects => objects;

        public static void Register(string scene, Action build) { builders[scene] = build; }

        /// <summary>An object kept outside the scene, to be instantiated.</summary>
        public static GameObject Prefab(string name)
        {
            GameObject prefab = new GameObject(name) { inScene = false };
            objects.Remove(prefab);
            return prefab;
        }

        /// <summary>Presses the key for the next frame.</summary>
        public static void Press(KeyCode key) { nextKey = key; }

        /// <summary>Loads the scene at once, as when the player starts, with time and sound reset.</summary>
        public static void Load(string scene)
        {
            Time.timeScale = 1f;
            AudioListener.volume = 1f;
            sceneToLoad = null;
            Build(scene);
        }

        internal static void LoadLater(string scene, AsyncOperation operation)
        {
            sceneToLoad = scene;
            loading = operation;
        }

        static void Build(string scene)
        {
            foreach (GameObject gameObject in objects) gameObject.inScene = false;
            objects.Clear();
            invokes.Clear();
            routines.Clear();
            sceneName = scene;
            if (builders.TryGetValue(scene, out Action build)) build();
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--) Frame();
        }

        /// <summary>
        /// One frame: a scene load asked for on an earlier frame, then Start for each behaviour not
        /// yet started, Update, the due invokes and the due coroutine steps.
        /// </summary>
        public static void Frame()
        {
            if (sceneToLoad != null)
            {
                Build(sceneToLoad);
                sceneToLoad = null;
                loading.isDone = true;
            }
            frame++;
            pressed = nextKey;
            nextKey = KeyCode.None;
            Time.deltaTime = FrameTime * Time.timeScale;
            clock += Time.deltaTime;
            for (bool starting = true; starting;)
            {
                starting = false;
                foreach (MonoBehaviour behaviour in Behaviours())
                    if (!behaviour.started && Runs(behaviour))
                    {
                        behaviour.started = starting = true;
                        Call(behaviour, "Start");
                    }
            }
            foreach (MonoBehaviour behaviour in Behaviours())
                if (behaviour.started && Runs(behaviour)) Call(behaviour, "Update");
            foreach (Invocation invocation in invokes.ToArray())
            {
                if (!invokes.Contains(invocation) || invocation.due > clock + Slack || !Live(invocation.behaviour)) continue;
                if (invocation.repeatRate < 0f) invokes.Remove(invocation);
                else invocation.due += invocation.repeatRate;
                Call(invocation.behaviour, invocation.method);
            }
            foreach (Routine routine in routines.ToArray())
            {
                if (routine.frame > frame || routine.due > clock + Slack || !Live(routine.behaviour)) continue;
                routines.Remove(routine);
                Resume(routine);
            }
            pressed = KeyCode.None;
        }

        internal static void Resume(Routine routine)
        {
            if (!routine.steps.MoveNext()) return;
            routine.frame = frame + 1;
            routine.due = clock + (routine.steps.Current is WaitForSeconds wait ? wait.seconds : 0f);
            routines.Add(routine);
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject gameObject in objects)
                foreach (Component component in gameObject.components)
                    if (component is MonoBehaviour behaviour) behaviours.Add(behaviour);
            return behaviours;
        }

        static bool Live(Component component) => component.gameObject.inScene && component.gameObject.activeInHierarchy;

        static bool Runs(MonoBehaviour behaviour) => behaviour.enabled && Live(behaviour);

        /// <summary>Calls the behaviour's method of that name and argument count, of any visibility.</summary>
        internal static bool Call(Component target, string method, params object[] args)
        {
            foreach (MethodInfo info in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (info.Name == method && info.GetParameters().Length == args.Length)
                {
                    info.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
                    return true;
                }
            return false;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Host.sceneName };

        /// <summary>Done once the scene has been rebuilt, at the start of a later frame.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation operation = new AsyncOperation();
            Host.LoadLater(sceneName, operation);
            return operation;
        }
    }
}
