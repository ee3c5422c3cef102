// Stand-in for the Unity engine, written from what the game's scripts call: input, time, levels,
// the web page, the log, and Host, the engine's own loop that the example and the tests drive.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum KeyCode { LeftControl }

    public static class Input
    {
        internal static bool control;
        internal static int held = -1, pressed = -1, released = -1;
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetKey(KeyCode key) => control;
        public static bool GetMouseButton(int button) => held == button;
        public static bool GetMouseButtonDown(int button) => pressed == button;
        public static bool GetMouseButtonUp(int button) => released == button;
    }

    public static class Time
    {
        public static float time => Host.frames * 0.02f;
    }

    public static class Application
    {
        public static int loadedLevel { get; internal set; }
        public static int levelCount => Host.scenes.Length;
        public static bool isLoadingLevel => Host.loads.Count > 0;
        public static void LoadLevel(int index) => Host.loads.Add((index, false));
        public static void LoadLevelAdditive(int index) => Host.loads.Add((index, true));

        // Stand in for the web page: each call is printed, and nothing answers.
        public static void ExternalCall(string functionName, params object[] args) =>
            Console.WriteLine("ExternalCall " + functionName + "(" + string.Join(", ", args) + ")");
        public static void ExternalEval(string script) => Console.WriteLine("ExternalEval " + script);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    /// <summary>
    /// The engine's part: builds the scenes by build index, sends the scripts their messages frame
    /// by frame, and gives them the user's input.
    /// </summary>
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroying = new List<Object>();
        internal static readonly List<(int index, bool additive)> loads = new List<(int, bool)>();
        internal static readonly List<(GameObject, GameObject, bool)> collisions = new List<(GameObject, GameObject, bool)>();
        internal static readonly List<string> controls = new List<string>(), drawn = new List<string>();
        internal static Action[] scenes;
        internal static int frames;
        internal static string click;
        static List<MonoBehaviour> building;

        /// <summary>Clears the world and loads scene 0.</summary>
        public static void Start(Action[] sceneBuilders)
        {
            foreach (var o in objects) o.destroyed = true;
            objects.Clear();
            destroying.Clear();
            loads.Clear();
            collisions.Clear();
            frames = 0;
            scenes = sceneBuilders;
            Load(0, false);
        }

        /// <summary>The target starts (enter) or stops touching other, sent in the next physics step.</summary>
        public static void Collide(GameObject target, GameObject other, bool enter) => collisions.Add((target, other, enter));

        /// <summary>
        /// Runs one frame with the mouse at (x, y), the button held, pressed and released in it (-1
        /// for none), Left Control, one wheel step and the GUI label clicked. True when it loaded a scene.
        /// </summary>
        public static bool Frame(float x = 0, float y = 0, int held = -1, int pressed = -1, int released = -1,
            bool control = false, float scroll = 0, string click = null)
        {
            Input.mousePosition = new Vector3(x, y, 0);
            (Input.held, Input.pressed, Input.released, Input.control) = (held, pressed, released, control);
            foreach (var b in Scripts().Where(b => !b.started))
            {
                b.started = true;
                Invoke(b, "Start");
            }

            frames++;
            Broadcast("FixedUpdate");
            foreach (var (a, b, enter) in collisions)
            {
                a.SendMessage(enter ? "OnCollisionEnter" : "OnCollisionExit", new Collision { gameObject = b });
                b.SendMessage(enter ? "OnCollisionEnter" : "OnCollisionExit", new Collision { gameObject = a });
            }
            collisions.Clear();
            Broadcast("Update");

            controls.Clear();
            drawn.Clear();
            Host.click = click;
            Event.current = new Event { type = scroll != 0 ? EventType.ScrollWheel : EventType.Repaint, delta = new Vector2(0, scroll) };
            Broadcast("OnGUI");
            Event.current = null;
            Host.click = null;

            foreach (var o in destroying.ToArray()) Remove(o);
            destroying.Clear();
            bool loaded = loads.Count > 0;
            while (loads.Count > 0)
            {
                Load(loads[0].index, loads[0].additive);
                loads.RemoveAt(0);
            }
            return loaded;
        }

        // A scene's scripts wake after the whole scene is built; one added later wakes at once.
        internal static void Awake(Component c)
        {
            if (c is MonoBehaviour b)
            {
                if (building != null) building.Add(b);
                else Invoke(b, "Awake");
            }
        }

        static void Load(int index, bool additive)
        {
            if (!additive)
            {
                foreach (var o in objects.Where(o => !Kept(o.transform)).ToArray()) Remove(o);
                Application.loadedLevel = index;
            }
            building = new List<MonoBehaviour>();
            scenes[index]();
            var built = building;
            building = null;
            foreach (var b in built) Invoke(b, "Awake");
        }

        static bool Kept(Transform t) => t != null && (t.gameObject.kept || Kept(t.parent));

        static void Remove(Object o)
        {
            if (o is Component c) c.gameObject.components.Remove(c);
            if (o is GameObject go)
            {
                objects.Remove(go);
                foreach (var child in objects.Where(x => x.transform.parent == go.transform).ToArray()) Remove(child);
            }
            o.destroyed = true;
        }

        static MonoBehaviour[] Scripts() => objects.Where(o => o.active).SelectMany(o => o.GetComponents<MonoBehaviour>()).ToArray();

        static void Broadcast(string message)
        {
            foreach (var b in Scripts()) Invoke(b, message);
        }

        // Messages reach private methods by name; a live, active and enabled script only.
        internal static void Invoke(MonoBehaviour b, string message, object arg = null)
        {
            if (!b.Alive || !b.gameObject.active || !b.enabled) return;
            MethodInfo m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                m?.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
            }
        }
    }
}
