// Stand-in for the Unity host, not a Unity API: it holds the scenes, runs frames in Unity's order,
// delivers the contacts that the host names and starts afresh. The example and the tests drive the
// game through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Each frame lasts exactly 0.02 s and runs FixedUpdate once, unlike Unity, where deltaTime
        /// varies and FixedUpdate may run zero or several times in a frame.
        /// </summary>
        const float frameTime = 0.02f;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<Pending> pending = new List<Pending>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly Dictionary<string, Object[]> assets = new Dictionary<string, Object[]>();
        internal static string sceneName = "";
        internal static bool loading;
        static string nextScene;
        static int frame;

        internal static float time => frame * frameTime;
        internal static float deltaTime => frameTime;

        /// <summary>The scene's objects in creation order, inactive ones included.</summary>
        public static IReadOnlyList<GameObject> Objects => objects;

        public static void AddScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>Registers what Resources serves under a path.</summary>
        public static void AddAsset(string path, params Object[] assetsAtPath)
        {
            assets[path] = assetsAtPath;
        }

        /// <summary>Takes an object and its children out of the scene: a prefab.</summary>
        public static GameObject Prefab(GameObject root)
        {
            foreach (var o in root.Hierarchy())
            {
                objects.Remove(o);
                o.isPrefab = true;
            }
            return root;
        }

        public static void Run(float seconds)
        {
            Step((int)Math.Round(seconds / frameTime));
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                frame++;
                if (nextScene != null)
                {
                    Load();
                }
                foreach (var b in Live(false))
                {
                    b.started = true;
                    Call(b, "Start");
                }
                foreach (var b in Live(true)) Call(b, "FixedUpdate");
                foreach (var b in Live(true)) Call(b, "Update");
                RunPending();
                foreach (var b in Live(true)) Call(b, "LateUpdate");
            }
        }

        /// <summary>A contact; false when the pair passes through each other.</summary>
        public static bool Collide(GameObject a, GameObject b)
        {
            var first = a.GetComponent<Collider2D>();
            var second = b.GetComponent<Collider2D>();
            if (!first || !second || !a.activeInHierarchy || !b.activeInHierarchy || Physics2D.GetIgnoreCollision(first, second))
            {
                return false;
            }
            Contact(a, second);
            Contact(b, first);
            return true;
        }

        public static void Reset()
        {
            objects.Clear();
            pending.Clear();
            Physics2D.ignored.Clear();
            sceneName = "";
            nextScene = null;
            frame = 0;
            Keyboard.current = null;
            Gamepad.current = null;
            Touchscreen.current = null;
            Application.platform = RuntimePlatform.LinuxPlayer;
            Screen.Reset();
        }

        internal static void LoadScene(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                throw new ArgumentException("Scene '" + name + "' couldn't be loaded");
            }
            nextScene = name;
        }

        static void Load()
        {
            objects.Clear();
            pending.Clear();
            Physics2D.ignored.Clear();
            sceneName = nextScene;
            nextScene = null;
            loading = true;
            try
            {
                scenes[sceneName]();
            }
            finally
            {
                loading = false;
            }
            foreach (var o in objects.ToList())
            {
                Wake(o);
            }
        }

        /// <summary>Enabled behaviours of active objects that have or have not started yet.</summary>
        static IEnumerable<MonoBehaviour> Live(bool started)
        {
            foreach (var o in objects.ToList())
            {
                foreach (var b in o.components.OfType<MonoBehaviour>().ToList())
                {
                    if (b.awoken && b.started == started && b.enabled && o.activeInHierarchy)
                    {
                        yield return b;
                    }
                }
            }
        }

        static void Contact(GameObject o, Collider2D other)
        {
            var collision = new Collision2D(other);
            foreach (var b in o.components.OfType<MonoBehaviour>().ToList())
            {
                Call(b, "OnCollisionEnter2D", collision);
            }
        }

        internal static void Wake(GameObject o)
        {
            foreach (var b in o.components.OfType<MonoBehaviour>().ToList())
            {
                Awake(b);
            }
        }

        /// <summary>Awake the first time, then OnEnable, once the object is active outside a load.</summary>
        internal static void Awake(MonoBehaviour b)
        {
            if (loading || b.gameObject.isPrefab || !b.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled)
            {
                Call(b, "OnEnable");
            }
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out var found))
            {
                for (var t = type; found == null && t != null; t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name);
                }
                methods[(type, name)] = found;
            }
            return found;
        }

        internal static void Call(MonoBehaviour b, string name, params object[] args)
        {
            // DoNotWrapExceptions lets a script's exception leave Step at once, unlike Unity,
            // which logs it and goes on calling the other scripts.
            Method(b.GetType(), name)?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var p = new Pending { owner = owner, routine = routine, handle = new Coroutine() };
            pending.Add(p);
            Resume(p);
            return p.handle;
        }

        internal static void StopCoroutine(Coroutine handle)
        {
            pending.RemoveAll(p => handle != null && p.handle == handle);
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            pending.Add(new Pending { owner = owner, method = method, due = time + delay });
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return pending.Any(p => p.owner == owner && p.method == method);
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            pending.RemoveAll(p => p.owner == owner && p.method == method);
        }

        static void RunPending()
        {
            foreach (var p in pending.ToList())
            {
                if (!pending.Contains(p) || p.due > time + 0.001f)
                {
                    continue;
                }
                if (p.routine == null)
                {
                    pending.Remove(p);
                    Call(p.owner, p.method);
                }
                else
                {
                    Resume(p);
                }
            }
        }

        static void Resume(Pending p)
        {
            if (!p.routine.MoveNext())
            {
                pending.Remove(p);
                return;
            }
            // Every yield other than WaitForSeconds, a nested coroutine included, waits one frame
            // here, unlike Unity, which waits for a nested coroutine or Coroutine to finish.
            p.due = time + (p.routine.Current is WaitForSeconds wait ? wait.seconds : frameTime);
        }

        /// <summary>A due Invoke or a waiting coroutine.</summary>
        class Pending
        {
            public MonoBehaviour owner;
            public string method;
            public IEnumerator routine;
            public Coroutine handle;
            public float due;
        }
    }
}
