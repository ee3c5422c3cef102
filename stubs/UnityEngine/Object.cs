// Stand-in for the Unity engine, written from what the game's scripts call: objects, components
// and the scene's hierarchy.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        internal virtual bool Alive => !destroyed;
        public string name { get; set; }

        // As in the engine, a destroyed object compares equal to null.
        static bool IsNull(Object o) => ReferenceEquals(o, null) || !o.Alive;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        // Takes effect at the end of the frame.
        public static void Destroy(Object o) => Host.destroying.Add(o);
        public static void DontDestroyOnLoad(Object o) => ((o as Component)?.gameObject ?? (GameObject)o).kept = true;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        public string tag { get; set; } = "Untagged";
        public bool active { get; set; } = true;

        public GameObject()
        {
            name = "New Game Object";
            AddComponent<Transform>();
            Host.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public Renderer renderer => GetComponent<Renderer>();
        public Collider collider => GetComponent<Collider>();
        public AudioSource audio => GetComponent<AudioSource>();

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() where T : Component => components.OfType<T>().ToArray();

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            Host.Awake(c);
            return c;
        }

        public void SendMessage(string methodName, object value)
        {
            // A message that no script has a method for is dropped silently in this stub, unlike
            // Unity, whose SendMessage logs an error when it finds no receiver.
            foreach (var b in GetComponents<MonoBehaviour>()) Host.Invoke(b, methodName, value);
        }

        // Active objects only; "Parent/Child" names a child under its parent.
        public static GameObject Find(string path)
        {
            string[] names = path.Split('/');
            return Host.objects.FirstOrDefault(o => o.active && o.name == names[names.Length - 1] && Under(o.transform.parent, names, names.Length - 2));
        }

        static bool Under(Transform parent, string[] names, int i) =>
            i < 0 || parent != null && parent.gameObject.name == names[i] && Under(parent.parent, names, i - 1);

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Host.objects.Where(o => o.active && o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        internal override bool Alive => !destroyed && gameObject.Alive;
        public Transform transform => gameObject.transform;
        public Rigidbody rigidbody => gameObject.rigidbody;
        public AudioSource audio => gameObject.audio;
        public GUIText guiText => gameObject.GetComponent<GUIText>();
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
    }

    public class Transform : Component
    {
        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
        public Transform parent { get; set; }

        // Scale, then rotation, then position.
        internal Vector3 ToWorld(Vector3 v)
        {
            v.Scale(localScale);
            return rotation * v + position;
        }
    }
}
