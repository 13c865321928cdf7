// Stand-in for Unity's runtime services: Time, Input, Screen, Debug, Application, PlayerPrefs, Resources, WWW, Physics.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Both deltas are the host's fixed step, and nothing here reads timeScale, unlike Unity,
        /// where deltaTime scales with timeScale and smoothDeltaTime is smoothed.
        /// </summary>
        public static float deltaTime { get { return EngineHost.step; } }
        public static float smoothDeltaTime { get { return EngineHost.step; } }
        public static float timeScale = 1f;
    }

    public struct Touch
    {
        public Vector2 position;
    }

    public static class Input
    {
        public static Touch[] touches { get { return EngineHost.touches.ToArray(); } }
        public static Touch GetTouch(int index) { return EngineHost.touches[index]; }
        /// <summary>
        /// GetKeyDown reads the same set as GetKey in this stub, unlike Unity, where GetKeyDown is
        /// true only in the frame the key goes down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return EngineHost.keys.Contains(key); }
        public static bool GetKey(KeyCode key) { return EngineHost.keys.Contains(key); }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed here, unlike Unity, which reports the real screen or window.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Application
    {
        public static string persistentDataPath { get { return EngineHost.dataPath; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static int targetFrameRate;

        /// <summary>
        /// This stub only logs the address, unlike Unity, which opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Open URL: " + url); }

        /// <summary>Loads at the end of the frame: scene 0 is the menu, "Test" the game scene.</summary>
        public static void LoadLevel(int index) { EngineHost.pendingScene = index; }
        public static void LoadLevel(string name) { EngineHost.pendingScene = name; }
    }

    /// <summary>Kept in a file in the data folder, so the values outlast a restart.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> values = new Dictionary<string, string>();

        static string FilePath { get { return Path.Combine(EngineHost.dataPath, "PlayerPrefs.txt"); } }

        internal static void Load()
        {
            values.Clear();
            if (File.Exists(FilePath))
            {
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    int tab = line.IndexOf('\t');
                    values[line.Substring(0, tab)] = line.Substring(tab + 1);
                }
            }
        }

        static void Set(string key, string value)
        {
            values[key] = value;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in values)
            {
                lines.Add(pair.Key + "\t" + pair.Value);
            }
            File.WriteAllLines(FilePath, lines);
        }

        public static bool HasKey(string key) { return values.ContainsKey(key); }

        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }

        public static float GetFloat(string key)
        {
            string v;
            return values.TryGetValue(key, out v) ? float.Parse(v, CultureInfo.InvariantCulture) : 0f;
        }

        public static void SetString(string key, string value) { Set(key, value); }
    }

    /// <summary>The host's prefabs and registered assets; other art is a blank placeholder named by its path.</summary>
    public static class Resources
    {
        internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            Object asset;
            return assets.TryGetValue(path, out asset) ? asset : null;
        }

        public static T Load<T>(string path) where T : Object, new()
        {
            Object asset;
            // An unknown path gives a new blank T stored under that path, unlike Unity, which
            // returns null.
            if (!assets.TryGetValue(path, out asset))
            {
                asset = new T { name = path };
                assets[path] = asset;
            }
            return asset as T;
        }
    }

    /// <summary>A real HTTP GET, done at construction.</summary>
    public sealed class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };

        public bool isDone { get; private set; }
        public string error { get; private set; }
        public string text { get; private set; }

        /// <summary>
        /// The request blocks the constructor for up to three seconds, and isDone is already true,
        /// unlike Unity's WWW, which downloads in the background.
        /// </summary>
        public WWW(string url)
        {
            try
            {
                HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult();
                text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode)
                {
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = (e.InnerException ?? e).Message;
                text = string.Empty;
            }
            isDone = true;
        }
    }

    public static class Physics
    {
        /// <summary>Every active collider the ray passes through, but one whose sphere holds the ray's origin.</summary>
        public static RaycastHit[] RaycastAll(Ray ray)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                Vector3 toCenter = c.worldCenter - ray.origin;
                if (toCenter.magnitude <= c.radius)
                {
                    continue;
                }
                float along = Vector3.Dot(toCenter, ray.direction);
                float offSquared = Vector3.Dot(toCenter, toCenter) - along * along;
                float r2 = c.radius * c.radius;
                if (along < 0 || offSquared > r2)
                {
                    continue;
                }
                float distance = along - (float)Math.Sqrt(r2 - offSquared);
                hits.Add(new RaycastHit { transform = c.transform, distance = distance, point = ray.origin + ray.direction * distance });
            }
            return hits.ToArray();
        }
    }

    /// <summary>Copies a hierarchy for Instantiate; references inside it point at the copy.</summary>
    internal static class Cloner
    {
        internal static GameObject Copy(GameObject source)
        {
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject copy = CopyTree(source, null, map);
            copy.objectName = source.objectName + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            return copy;
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.objectName, source.transform is RectTransform ? typeof(RectTransform) : typeof(Transform));
            copy.activeFlag = source.activeFlag;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.transform.SetParentInternal(parent);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    Component clone = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.Attach(clone);
                    map[c] = clone;
                }
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        /// <summary>Engine components keep all their state; scripts their public fields, as Unity serializes them.</summary>
        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (Type t = source.GetType(); t != typeof(Object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Script fields marked SerializeField but not public are skipped here, and
                    // lists are shared rather than copied, unlike Unity.
                    if (engine ? f.IsDefined(typeof(NoCopyAttribute)) : !f.IsPublic || f.IsInitOnly)
                    {
                        continue;
                    }
                    f.SetValue(target, Remap(f.GetValue(source), map));
                }
            }
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            object mapped;
            if (value is Object && map.TryGetValue(value, out mapped))
            {
                return mapped;
            }
            if (value is Material material)
            {
                return material.Copy();
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Remap(array.GetValue(i), map), i);
                }
                return copy;
            }
            return value;
        }
    }
}
