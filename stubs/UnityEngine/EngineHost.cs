// Stand-in for what Unity's player does around the scripts: scenes, prefabs, the frame loop and input.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// The members the host example uses to run the engine: start it on a data folder, register scenes
    /// and prefabs, step frames, feed input and wire buttons as a scene would.
    /// </summary>
    public static class EngineHost
    {
        /// <summary>The frame time: 0.02 s, as the float just above 0.02f, since with 0.02f itself a 0.1 s
        /// countdown in five steps lands exactly on 0, which a real frame time never does.</summary>
        internal const float step = 0.020000001f;
        internal static int frame;
        internal static double time;
        internal static string dataPath = ".";
        internal static bool loading;
        internal static bool buildingAsset;
        internal static object pendingScene;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        internal static List<Touch> touches = new List<Touch>();
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        /// <summary>Runs each frame after the coroutines; the network stand-in hooks in here.</summary>
        internal static event Action frameHook;
        static Dictionary<object, Action> scenes = new Dictionary<object, Action>();
        static HashSet<KeyValuePair<Collider, Collider>> overlaps = new HashSet<KeyValuePair<Collider, Collider>>();
        static Dictionary<KeyValuePair<Type, string>, MethodInfo> messages = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        /// <summary>Clears the engine and starts it on a data folder (saves and preferences live there).</summary>
        public static void Start(string dataFolder)
        {
            foreach (GameObject go in objects.ToArray())
            {
                go.DestroyTree();
            }
            objects.Clear();
            behaviours.Clear();
            destroys.Clear();
            overlaps.Clear();
            touches.Clear();
            keys.Clear();
            Resources.assets.Clear();
            scenes.Clear();
            pendingScene = null;
            frame = 0;
            time = 0;
            Random.generator = new System.Random(1);
            dataPath = System.IO.Path.GetFullPath(dataFolder);
            System.IO.Directory.CreateDirectory(dataPath);
            PlayerPrefs.Load();
        }

        public static void RegisterScene(int index, string name, Action build)
        {
            scenes[index] = build;
            scenes[name] = build;
        }

        /// <summary>Builds a prefab (an asset: no messages, not found in the scene) that Resources.Load gives.</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            buildingAsset = true;
            try
            {
                Resources.assets[path] = build();
            }
            finally
            {
                buildingAsset = false;
            }
        }

        public static void RegisterAsset(string path, Object asset) { Resources.assets[path] = asset; }

        /// <summary>A call that the scene wires to a button; RemoveAllListeners leaves it.</summary>
        public static void Wire(Button button, Action call) { button.onClick.persistent.Add(call); }

        public static void SetTouches(params Vector2[] positions)
        {
            touches.Clear();
            foreach (Vector2 p in positions)
            {
                touches.Add(new Touch { position = p });
            }
        }

        /// <summary>A key held down for the next frame.</summary>
        public static void PressKey(KeyCode key) { keys.Add(key); }

        public static void LoadScene(object scene)
        {
            pendingScene = scene;
            LoadPending();
        }

        /// <summary>One frame: Starts, FixedUpdate, Update, coroutines, Starts of what they made, network, triggers, destroys, scene load.</summary>
        public static void Step()
        {
            frame++;
            time = frame * 0.02;
            StartPending();
            foreach (string message in new[] { "FixedUpdate", "Update" })
            {
                foreach (MonoBehaviour b in behaviours.ToArray())
                {
                    if (b.Ready)
                    {
                        Send(b, message);
                    }
                }
            }
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                foreach (Routine r in b.routines.ToArray())
                {
                    if (!b.destroyed && b.gameObject.activeInHierarchy && b.routines.Contains(r) && frame >= r.frame && time >= r.until)
                    {
                        r.Advance(b);
                    }
                }
            }
            StartPending();
            if (frameHook != null)
            {
                frameHook();
            }
            CheckTriggers();
            foreach (KeyValuePair<Object, double> d in destroys.ToArray())
            {
                if (d.Value <= time + 1e-6)
                {
                    destroys.Remove(d);
                    d.Key.DestroyNow();
                }
            }
            keys.Clear();
            LoadPending();
        }

        /// <summary>Start for each ready behaviour not started yet, and for what those Starts make.</summary>
        static void StartPending()
        {
            bool startedAny = true;
            while (startedAny)
            {
                startedAny = false;
                foreach (MonoBehaviour b in behaviours.ToArray())
                {
                    if (!b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy)
                    {
                        b.started = true;
                        startedAny = true;
                        Send(b, "Start");
                    }
                }
            }
        }

        static void LoadPending()
        {
            object scene = pendingScene;
            if (scene == null)
            {
                return;
            }
            pendingScene = null;
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null && !go.persistent)
                {
                    go.DestroyTree();
                }
            }
            loading = true;
            try
            {
                scenes[scene]();
            }
            finally
            {
                loading = false;
            }
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    go.Refresh();
                }
            }
        }

        /// <summary>A character controller entering or leaving a trigger sends both objects' scripts the message.</summary>
        static void CheckTriggers()
        {
            Collider[] colliders = Object.FindObjectsOfType<Collider>();
            HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
            foreach (Collider mover in colliders)
            {
                foreach (Collider trigger in colliders)
                {
                    if (mover is CharacterController && trigger.isTrigger && mover.gameObject != trigger.gameObject
                        && Vector3.Distance(mover.worldCenter, trigger.worldCenter) < mover.radius + trigger.radius)
                    {
                        now.Add(new KeyValuePair<Collider, Collider>(mover, trigger));
                    }
                }
            }
            foreach (KeyValuePair<Collider, Collider> pair in now)
            {
                if (!overlaps.Contains(pair))
                {
                    SendAll(pair.Key.gameObject, "OnTriggerEnter", pair.Value);
                    SendAll(pair.Value.gameObject, "OnTriggerEnter", pair.Key);
                }
            }
            foreach (KeyValuePair<Collider, Collider> pair in overlaps)
            {
                if (!now.Contains(pair) && pair.Key.gameObject.activeInHierarchy && pair.Value.gameObject.activeInHierarchy)
                {
                    SendAll(pair.Key.gameObject, "OnTriggerExit", pair.Value);
                    SendAll(pair.Value.gameObject, "OnTriggerExit", pair.Key);
                }
            }
            overlaps = now;
        }

        internal static void SendAll(GameObject go, string message, params object[] args)
        {
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
            {
                Send(b, message, args);
            }
        }

        /// <summary>Sends a message to every script on an active object that declares it, as SendMessage does.</summary>
        internal static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.destroyed && b.gameObject.activeInHierarchy)
                {
                    Send(b, message, args);
                }
            }
        }

        /// <summary>Calls a message method, public or private, the most derived declaration first.</summary>
        internal static bool Send(MonoBehaviour target, string message, params object[] args)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(target.GetType(), message);
            MethodInfo method;
            if (!messages.TryGetValue(key, out method))
            {
                for (Type t = target.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == message && m.GetParameters().Length == args.Length)
                        {
                            method = m;
                        }
                    }
                }
                messages[key] = method;
            }
            if (method == null)
            {
                return false;
            }
            Invoke(method, target, args);
            return true;
        }

        /// <summary>Runs script code; an exception is printed with its stack, as Unity's console does, and the frame goes on.</summary>
        internal static void Invoke(MethodInfo method, object target, object[] args) { Guard(() => method.Invoke(target, args)); }

        /// <summary>Runs a call of script code (a listener, a callback), printing what it throws.</summary>
        internal static void Guard(Action call)
        {
            try
            {
                call();
            }
            catch (Exception e)
            {
                Report(e is TargetInvocationException ? e.InnerException : e);
            }
        }

        internal static void Report(Exception e)
        {
            Console.WriteLine(e.GetType().Name + ": " + e.Message);
            foreach (string frame in e.StackTrace.Split('\n'))
            {
                if (!frame.Contains(" System.Reflection."))
                {
                    Console.WriteLine(frame.TrimEnd());
                }
            }
        }
    }
}
