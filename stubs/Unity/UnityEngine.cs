// Stand-in for the Unity player's UnityEngine: only the members the scripts call, plain.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>The components of type T on the active objects, in the order they were made.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.all.Where(o => o.activeInHierarchy).SelectMany(o => o.Components).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            all.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal IEnumerable<Component> Components => components;

        /// <summary>
        /// Only sets the flag; Unity also calls OnEnable or OnDisable on the object's behaviours,
        /// which this stub never does.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Unity calls Awake at once on a component added to an active object; here Awake and Start
        /// wait for Player.Wake.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        private readonly List<Transform> children = new List<Transform>();
        public Vector3 position { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
        public Transform parent { get; private set; }
        internal int childCount => children.Count;

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        public Transform GetChild(int index) => children[index];
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Unity will not start a coroutine on an inactive object and logs an error; this stub
        /// starts it, and Player.RunFrame ends it on the next frame.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            coroutine.Step();
            if (!coroutine.done)
            {
                Player.coroutines.Add(coroutine);
            }
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine) => coroutine.done = true;
    }

    /// <summary>A routine that runs in the frame loop; it waits for what it yields.</summary>
    public class Coroutine
    {
        private readonly IEnumerator routine;
        internal readonly MonoBehaviour owner;
        internal bool done;
        private object waitFor;
        private float resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) => (this.owner, this.routine) = (owner, routine);

        internal bool Ready => waitFor is Coroutine other ? other.done : Time.time >= resumeTime;

        internal void Step()
        {
            try
            {
                done = done || !routine.MoveNext();
            }
            catch (Exception e)
            {
                // As in the Unity player, an exception ends the routine and is logged.
                done = true;
                Debug.LogError(e);
            }
            if (done)
            {
                return;
            }
            waitFor = routine.Current;
            resumeTime = waitFor is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
        public override string ToString() => $"({x}, {y}, {z})";
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) => (this.r, this.g, this.b, this.a) = (r, g, b, a);
        public static Color white => new Color(1, 1, 1);
        public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) => (this.r, this.g, this.b, this.a) = (r, g, b, a);
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public class Sprite : Object
    {
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height) => (this.width, this.height) = (width, height);
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public static class ImageConversion
    {
        /// <summary>Reads the size from a PNG or JPEG header; false for anything else.</summary>
        public static bool LoadImage(Texture2D tex, byte[] data)
        {
            // Only the size is read from the header; unlike Unity, no pixels are decoded into the
            // texture.
            if (data.Length > 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                tex.width = BigEndian(data, 16, 4);
                tex.height = BigEndian(data, 20, 4);
                return true;
            }
            for (var i = 2; data.Length > 3 && data[0] == 0xFF && data[1] == 0xD8 && i + 8 < data.Length; i += 2 + BigEndian(data, i + 2, 2))
            {
                var marker = data[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    tex.height = BigEndian(data, i + 5, 2);
                    tex.width = BigEndian(data, i + 7, 2);
                    return true;
                }
            }
            return false;
        }

        private static int BigEndian(byte[] data, int start, int count) =>
            data.Skip(start).Take(count).Aggregate(0, (value, b) => (value << 8) | b);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine($"ERROR {message}");
    }

    /// <summary>Kept in a key=value file under persistentDataPath, so settings last between runs.</summary>
    public static class PlayerPrefs
    {
        private static readonly string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
        private static readonly Dictionary<string, string> values = File.Exists(path)
            ? File.ReadAllLines(path).Select(line => line.Split('=', 2)).Where(pair => pair.Length == 2).ToDictionary(pair => pair[0], pair => pair[1])
            : new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue = "")
        {
            lock (values) return values.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0) => int.TryParse(GetString(key, null), out var value) ? value : defaultValue;

        public static void SetString(string key, string value)
        {
            lock (values) values[key] = value;
        }

        public static void SetInt(string key, int value) => SetString(key, value.ToString());

        public static void DeleteKey(string key)
        {
            lock (values) values.Remove(key);
        }

        public static void Save()
        {
            lock (values) File.WriteAllLines(path, values.Select(pair => $"{pair.Key}={pair.Value}"));
        }
    }

    public static class Application
    {
        /// <summary>
        /// Unity gives a per-application data folder; here it is the working directory.
        /// </summary>
        public static string persistentDataPath => Directory.GetCurrentDirectory();
        /// <summary>
        /// Unity closes the player; here the process keeps running and only QuitRequested is
        /// raised.
        /// </summary>
        public static void Quit() => Player.QuitRequested = true;
    }

    public static class Time
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        /// <summary>
        /// Read from a running stopwatch, so it changes within a frame, unlike Unity, where
        /// Time.time is the time the current frame began.
        /// </summary>
        public static float time => (float) clock.Elapsed.TotalSeconds;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
    }
}
