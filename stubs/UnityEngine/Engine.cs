// Stand-in for the Unity engine, not Unity itself: the host's part (the world, scene loading and
// the frame loop). The example program drives it as the Unity player would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public object wait;
            public int frame;
            public double until;
            public bool done;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> toAwake = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> toStart = new List<MonoBehaviour>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        static int pending = -1;

        /// <summary>The build index of the scene last loaded, -1 before any.</summary>
        public static int scene { get; private set; } = -1;

        /// <summary>Starts from an empty world: no objects, routines, scenes, held keys or elapsed time.</summary>
        public static void Reset()
        {
            objects.Clear(); toAwake.Clear(); toStart.Clear(); routines.Clear(); builders.Clear();
            pending = scene = -1;
            Time.Reset();
            Input.held.Clear();
            Input.last.Clear();
        }

        /// <summary>The builder creates the scene's objects, as the scene file would hold them.</summary>
        public static void Register(int index, Action build) => builders[index] = build;

        internal static void Load(int index)
        {
            if (builders.ContainsKey(index)) pending = index;
            else Console.Error.WriteLine($"Scene with build index {index} is not in the build and cannot be loaded.");
        }

        /// <summary>One frame with these keys held: load, Awake, Start, fixed steps, Update, then coroutines.</summary>
        public static void Frame(params KeyCode[] held)
        {
            Input.held.Clear();
            Input.held.UnionWith(held);
            Time.frameCount++;
            if (pending >= 0)
            {
                scene = pending;
                pending = -1;
                foreach (GameObject o in objects.Where(o => o.transform.parent == null && !o.kept).ToList()) Destroy(o);
                builders[scene]();
            }
            foreach (MonoBehaviour b in InCreationOrder(toAwake))
            {
                toAwake.Remove(b);
                toStart.Add(b);
                Call(b, "Awake");
            }
            foreach (MonoBehaviour b in InCreationOrder(toStart))
            {
                toStart.Remove(b);
                Call(b, "Start");
            }
            Time.Advance();
            // Unity measures frames in real time, but here every frame adds exactly 0.02 s. At
            // timeScale 1 each frame runs one fixed step. At 0.5, scaled time grows by 0.01 per
            // frame, so a fixed step runs every second frame.
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-9)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                CallAll("FixedUpdate");
                Resume(r => r.wait is WaitForFixedUpdate);
            }
            CallAll("Update");
            Resume(r => r.frame < Time.frameCount && (r.wait is WaitForSeconds ? Time.time : Time.unscaledTime) >= r.until - 1e-9
                && !(r.wait is WaitForFixedUpdate || r.wait is WaitForEndOfFrame));
            Resume(r => r.wait is WaitForEndOfFrame);
            Input.last.Clear();
            Input.last.UnionWith(Input.held);
        }

        static List<MonoBehaviour> InCreationOrder(List<MonoBehaviour> list) =>
            list.OrderBy(b => objects.IndexOf(b.gameObject)).ToList();

        internal static void Destroy(GameObject o)
        {
            foreach (Transform child in o.transform.Children.ToList()) Destroy(child.gameObject);
            o.destroyed = true;
            objects.Remove(o);
            foreach (Routine r in routines.Where(r => r.owner.gameObject == o)) r.done = true;
            routines.RemoveAll(r => r.done);
        }

        internal static void Start(MonoBehaviour owner, IEnumerator body)
        {
            Routine r = new Routine { owner = owner, body = body };
            routines.Add(r);
            Step(r);
        }

        static void Step(Routine r)
        {
            try
            {
                if (r.body.MoveNext())
                {
                    r.wait = r.body.Current;
                    r.frame = Time.frameCount;
                    r.until = r.wait is WaitForSeconds s ? Time.time + s.seconds
                        : r.wait is WaitForSecondsRealtime u ? Time.unscaledTime + u.seconds : 0;
                    return;
                }
            }
            catch (Exception e)
            {
                Log(e);
            }
            r.done = true;
            routines.Remove(r);
        }

        static void Resume(Func<Routine, bool> ready)
        {
            foreach (Routine r in routines.Where(ready).ToList())
            {
                if (!r.done) Step(r);
            }
        }

        static void CallAll(string method)
        {
            foreach (GameObject o in objects.ToList())
            {
                foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().ToList())
                {
                    if (b.enabled && !toAwake.Contains(b) && !toStart.Contains(b)) Call(b, method);
                }
            }
        }

        static void Call(MonoBehaviour b, string method)
        {
            // Unity delays Destroy until after the current update loop, but here it takes effect
            // at once. A script destroyed earlier in the same pass gets no further calls that
            // frame.
            if (b.gameObject.destroyed) return;
            MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            try
            {
                m?.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Log(e.InnerException);
            }
        }

        /// <summary>As in Unity's console: the exception is shown and the frame goes on.</summary>
        static void Log(Exception e) =>
            Console.Error.WriteLine($"{e.GetType().Name}: {e.Message}\n{e.StackTrace?.Split('\n')[0]}");

        internal static void Serialize(Component c)
        {
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField));
                bool list = f.FieldType.IsArray || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>);
                if (serialized && list && f.GetValue(c) == null)
                {
                    f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
                }
            }
        }
    }
}
