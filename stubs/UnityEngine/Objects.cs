// Stand-in for the Unity engine, not Unity itself: objects, components and the transform hierarchy.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string ownName;
        public virtual string name { get => ownName; set => ownName = value; }

        /// <summary>Takes effect at once: the object and its children leave the world and their coroutines stop.</summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject o) Engine.Destroy(o);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (target is GameObject o) o.kept = true;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform { get; }
        internal readonly List<Component> components = new List<Component>();
        internal bool kept, destroyed;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>Unity's serializer leaves null lists and arrays empty; Awake waits until the frame starts, as in a loaded scene.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            Engine.Serialize(c);
            components.Add(c);
            if (c is MonoBehaviour b) Engine.toAwake.Add(b);
            return c;
        }

        public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.FirstOrDefault(o => o.tag == tag);

        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine at once up to its first yield; it stops when this object is destroyed.</summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Start(this, routine);
    }

    /// <summary>No rotation: a child's world position is its parent's position plus the parent's scale times its local position.</summary>
    public class Transform : Component
    {
        Transform up;
        readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 position
        {
            get => up == null ? localPosition : up.position + Scaled(localPosition, up.localScale);
            set
            {
                Vector3 s = up == null ? new Vector3(1, 1, 1) : up.localScale;
                Vector3 d = up == null ? value : value - up.position;
                localPosition = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
            }
        }

        /// <summary>Keeps the world position, as Unity's parent setter does.</summary>
        public Transform parent
        {
            get => up;
            set
            {
                Vector3 p = position;
                up?.children.Remove(this);
                up = value;
                up?.children.Add(this);
                position = p;
            }
        }

        internal IEnumerable<Transform> Children => children;

        public Transform GetChild(int index) => children[index];

        static Vector3 Scaled(Vector3 v, Vector3 s) => new Vector3(v.x * s.x, v.y * s.y, v.z * s.z);
    }
}
