// Plain stand-in for the Unity engine (UnityEngine and UnityEngine.SceneManagement), which no
// registry serves. It holds only what the game's scripts and the start program call: objects and
// components, the frame loop (Engine.Step), coroutines, contacts in place of 2D physics, and
// PlayerPrefs in a text file. There is no renderer, no sound device and no browser.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The engine's part: the scene's objects and one frame of the game at a time.
    /// </summary>
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static HashSet<GameObject> kept = new HashSet<GameObject>();
        internal static double time;
        internal static int frame;
        internal static bool loading;
        static HashSet<(GameObject, GameObject)> touching = new HashSet<(GameObject, GameObject)>();

        /// <summary>
        /// Advances the game by the given seconds: Start, Update, the coroutines whose wait is
        /// over, the running tweens, then contacts.
        /// </summary>
        public static void Step(float seconds)
        {
            time += seconds;
            frame++;
            var behaviours = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            foreach (var b in behaviours.Where(b => !b.started))
                if (b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    b.Send("Start");
                }
            foreach (var b in behaviours)
                if (b.gameObject.activeInHierarchy)
                    b.Send("Update");
            // A behaviour that became active during this frame started its coroutines this frame,
            // so none of them is due yet.
            foreach (var b in behaviours)
                b.RunCoroutines();
            DG.Tweening.DOTween.Step(seconds);
            Contacts();
        }

        /// <summary>
        /// Two active objects with enabled colliders less than one unit apart on x and y touch;
        /// each gets OnCollisionEnter2D once when they start touching.
        /// </summary>
        static void Contacts()
        {
            var bodies = objects.Where(o => o.activeInHierarchy && o.GetComponent<Collider2D>() is { enabled: true }).ToList();
            var now = new HashSet<(GameObject, GameObject)>();
            for (int i = 0; i < bodies.Count; i++)
                for (int j = i + 1; j < bodies.Count; j++)
                {
                    var d = bodies[i].transform.position - bodies[j].transform.position;
                    if (Math.Abs(d.x) < 1f && Math.Abs(d.y) < 1f)
                        now.Add((bodies[i], bodies[j]));
                }
            foreach (var (a, b) in now.Except(touching).ToList())
            {
                a.Send("OnCollisionEnter2D", new Collision2D { gameObject = b });
                b.Send("OnCollisionEnter2D", new Collision2D { gameObject = a });
            }
            touching = now;
        }

        /// <summary>
        /// Drops the scene's objects (but those kept by DontDestroyOnLoad) with their coroutines
        /// and tweens, builds the scene afresh, then wakes its active behaviours.
        /// </summary>
        internal static void Load(Action build)
        {
            objects.RemoveAll(o => !kept.Contains(o));
            DG.Tweening.DOTween.KillAll();
            touching.Clear();
            int first = objects.Count;
            loading = true;
            build();
            loading = false;
            foreach (var go in objects.Skip(first).Where(o => o.activeInHierarchy).ToList())
                foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
                    b.Enable();
        }
    }

    public class Object
    {
        public string name;

        /// <summary>
        /// Copies the object with copies of its components and their field values, under the
        /// parent, active as the original is.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
            copy.activeSelf = original.activeSelf;
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.eulerAngles = original.transform.eulerAngles;
            foreach (var c in original.components.Where(c => c is not Transform))
                copy.Attach(c.Copy());
            return copy;
        }

        public static void Destroy(Object original)
        {
            if (original is GameObject go)
            {
                go.SetActive(false);
                Engine.objects.Remove(go);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (target is GameObject go)
                Engine.kept.Add(go);
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal List<Component> components = new List<Component>();
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = Attach(new Transform());
            Engine.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new() => Attach(new T());

        internal T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour b && activeInHierarchy && !Engine.loading)
                b.Enable();
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Activation wakes the behaviours of this object and the active ones below it;
        /// deactivation stops their coroutines.
        /// </summary>
        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy && !Engine.loading)
                Walk(b =>
                {
                    if (value)
                        b.Enable();
                    else
                        b.StopAllCoroutines();
                });
        }

        void Walk(Action<MonoBehaviour> act)
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToList())
                act(b);
            foreach (var child in transform.children.ToList())
                if (child.gameObject.activeSelf)
                    child.gameObject.Walk(act);
        }

        internal void Send(string message, params object[] args)
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToList())
                b.Send(message, args);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        internal virtual Component Copy() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        public Vector3 localPosition, eulerAngles;
        public Transform parent { get; private set; }
        internal List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var stays = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
                position = stays;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        List<Routine> routines = new List<Routine>();

        class Routine
        {
            public IEnumerator body;
            public double wake;
            public int frame;
        }

        /// <summary>
        /// Runs the coroutine at once up to its first yield; after WaitForSeconds it goes on when
        /// that much game time has passed, after any other yield on the next frame.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            var r = new Routine { body = routine };
            routines.Add(r);
            Resume(r);
        }

        void Resume(Routine r)
        {
            if (!r.body.MoveNext())
            {
                routines.Remove(r);
                return;
            }
            r.wake = Engine.time + (r.body.Current is WaitForSeconds wait ? wait.seconds : 0f);
            r.frame = Engine.frame;
        }

        internal void RunCoroutines()
        {
            foreach (var r in routines.ToList())
                if (routines.Contains(r) && r.frame < Engine.frame && r.wake <= Engine.time + 1e-5)
                    Resume(r);
        }

        internal void StopAllCoroutines() => routines.Clear();

        internal void Enable()
        {
            if (!awoken)
            {
                awoken = true;
                Send("Awake");
            }
            Send("OnEnable");
        }

        internal void Send(string message, params object[] args) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);

        internal override Component Copy()
        {
            var copy = (MonoBehaviour)base.Copy();
            copy.awoken = copy.started = false;
            copy.routines = new List<Routine>();
            return copy;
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

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float k) => new Vector3(a.x * k, a.y * k, a.z * k);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    /// <summary>
    /// A blank placeholder: only its name tells the sprites apart.
    /// </summary>
    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Color color = new Color(1f, 1f, 1f);
    }

    public class Collider2D : Behaviour
    {
    }

    public class PolygonCollider2D : Collider2D
    {
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
    }

    /// <summary>
    /// No sound device: the source keeps whether it plays and its volume.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Random
    {
        static readonly System.Random source = new System.Random();

        /// <summary>
        /// The upper bound is excluded.
        /// </summary>
        public static int Range(int min, int max) => source.Next(min, max);
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);
    }

    public static class Application
    {
        /// <summary>
        /// There is no browser: prints the address it was asked to open.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[open] " + url);
    }

    /// <summary>
    /// String and int values kept in a plain text file, one "key=value" a line, written on each
    /// set.
    /// </summary>
    public static class PlayerPrefs
    {
        static string path = "playerprefs.txt";
        static Dictionary<string, string> values;

        /// <summary>
        /// The stand-in's setting: the file that holds the values; setting it reads that file
        /// afresh.
        /// </summary>
        public static string Path
        {
            get => path;
            set
            {
                path = value;
                values = null;
            }
        }

        static Dictionary<string, string> Values => values ??= File.Exists(path)
            ? File.ReadAllLines(path).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static string GetString(string key) => Values.GetValueOrDefault(key, "");
        public static int GetInt(string key) => int.TryParse(GetString(key), out var value) ? value : 0;
        public static void SetInt(string key, int value) => SetString(key, value.ToString());

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            File.WriteAllLines(path, Values.Select(p => p.Key + "=" + p.Value));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        /// <summary>
        /// The stand-in's own call: the scene is built in code, so its builder is registered under
        /// its name.
        /// </summary>
        public static void Register(string sceneName, Action build) => scenes[sceneName] = build;

        public static void LoadScene(string sceneName) => Engine.Load(scenes[sceneName]);
    }
}
