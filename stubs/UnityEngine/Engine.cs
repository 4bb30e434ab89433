// Stand-in for the Unity engine: objects, components, messages, coroutines, time, input and level loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            int first = Engine.objects.Count;
            GameObject copy = Copy(original as GameObject ?? (original as Component).gameObject, null, map);
            foreach (Component c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(c, Fix(f.GetValue(c), map));
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            // The copy is always made active and its behaviours get Awake at once, unlike Unity,
            // where a copy keeps its original's active state and an inactive copy gets no Awake.
            copy.SetActive(true);
            Engine.Awake(first);
            return (T)map[original];
        }

        public static void Destroy(Object obj)
        {
            // Only a GameObject is accepted here, and a Component throws an invalid cast, unlike
            // Unity, which also destroys single components and assets.
            Engine.doomed.Add((GameObject)obj);
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag };
            copy.SetActive(original.activeSelf);
            copy.transform.Link(parent);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component c in original.components.Skip(1))
            {
                var clone = (Component)c.MemberwiseClone();
                map[c] = clone;
                copy.components.Add(clone);
            }
            foreach (Transform child in original.transform.children)
                Copy(child.gameObject, copy.transform, map);
            return copy;
        }

        // Points references inside the copied hierarchy at the copies; lists and arrays are copied.
        static object Fix(object value, Dictionary<Object, Object> map)
        {
            Object copy;
            if (value is Object && map.TryGetValue((Object)value, out copy))
                return copy;
            IList list = value as IList;
            if (list == null)
                return value;
            IList result = value is Array ? (IList)((Array)value).Clone() : (IList)Activator.CreateInstance(value.GetType());
            for (int i = 0; i < list.Count; i++)
                if (value is Array) result[i] = Fix(list[i], map); else result.Add(Fix(list[i], map));
            return result;
        }
    }

    public sealed class GameObject : Object
    {
        /// <summary>
        /// Any string is accepted as a tag, unlike Unity, which throws for a tag that is not
        /// defined.
        /// </summary>
        public string tag = "Untagged";
        internal List<Component> components = new List<Component>();
        internal bool dead;
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            Add(typeof(Transform));
            Engine.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return active; } }
        internal bool live { get { return active && !dead && (transform.parent == null || transform.parent.gameObject.live); } }

        /// <summary>
        /// This only sets the flag and sends no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public void SetActive(bool value) { active = value; }
        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public T AddComponent<T>() where T : Component { return (T)Add(typeof(T)); }

        Component Add(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!components.Any(c => r.type.IsInstanceOfType(c)))
                    Add(r.type);
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        bool on = true;
        internal bool started;

        public bool enabled
        {
            get { return on; }
            set
            {
                bool was = on;
                on = value;
                // Only OnDisable is sent, and OnEnable is never sent anywhere in this stub, unlike
                // Unity.
                if (was && !value)
                    Engine.Send(this, "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, routine = routine };
            Engine.routines.Add(c);
            c.Step();
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Engine.routines.Where(c => c.owner == this))
                c.done = true;
        }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add(Tuple.Create(this, methodName, Time.time + time));
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        Coroutine waitFor;
        float until;

        internal void Step()
        {
            if (done || waitFor != null && !waitFor.done || Time.time < until)
                return;
            try
            {
                if (!routine.MoveNext())
                    done = true;
                waitFor = routine.Current as Coroutine;
                var wait = routine.Current as WaitForSeconds;
                until = wait == null ? 0 : Time.time + wait.seconds;
            }
            catch (Exception e)
            {
                Debug.Log(e);
                done = true;
            }
        }
    }

    public sealed class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float time { get; internal set; }
        public static float deltaTime { get; private set; }

        internal static void Advance(float seconds)
        {
            // The frame time is used whole, with no cap, unlike Unity, which limits deltaTime to
            // maximumDeltaTime, a third of a second by default.
            deltaTime = seconds * timeScale;
            time += deltaTime;
        }
    }

    public enum KeyCode { A, D, M, LeftArrow, RightArrow }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return Engine.down.Contains(key); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Gizmos
    {
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }

    public static class Application
    {
        public static int loadedLevel { get; internal set; }

        public static void LoadLevel(int index) { Engine.pending = index; }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute() { }
        public SpaceAttribute(float height) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        internal Type type;

        public RequireComponent(Type type) { this.type = type; }
    }

    // The host's part of the engine: levels made by builder functions, frames and key presses.
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<GameObject> doomed = new List<GameObject>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static List<Tuple<MonoBehaviour, string, float>> invokes = new List<Tuple<MonoBehaviour, string, float>>();
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static int pending = -1;
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static Dictionary<int, Action> levels = new Dictionary<int, Action>();
        static Dictionary<Tuple<Type, string>, MethodInfo> methods = new Dictionary<Tuple<Type, string>, MethodInfo>();

        public static void Load(int level, Action build)
        {
            levels[level] = build;
            Time.time = 0;
            LoadLevel(level);
        }

        public static void Press(KeyCode key) { pressed.Add(key); }

        public static void Step(float seconds)
        {
            Time.Advance(seconds);
            down = pressed;
            pressed = new HashSet<KeyCode>();
            foreach (MonoBehaviour b in Behaviours(objects).Where(b => b.enabled && !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (MonoBehaviour b in Behaviours(objects).Where(b => b.enabled))
                Send(b, "Update");
            foreach (Coroutine c in routines.ToList().Where(c => c.owner.gameObject.live))
                c.Step();
            routines.RemoveAll(c => c.done || c.owner.gameObject.dead);
            foreach (var i in invokes.Where(i => i.Item3 <= Time.time).ToList())
            {
                invokes.Remove(i);
                if (!i.Item1.gameObject.dead)
                    Send(i.Item1, i.Item2);
            }
            // Physics and OnTriggerEnter run once per frame, after Update and coroutines, with the
            // frame's delta time, unlike Unity, which runs them in fixed steps before Update.
            Physics.Step();
            foreach (GameObject g in doomed.ToList())
                Drop(g);
            doomed.Clear();
            if (pending >= 0)
                LoadLevel(pending);
        }

        static void LoadLevel(int level)
        {
            foreach (GameObject g in objects)
                g.dead = true;
            objects.Clear();
            doomed.Clear();
            routines.Clear();
            invokes.Clear();
            Physics.touching.Clear();
            pending = -1;
            Application.loadedLevel = level;
            levels[level]();
            Awake(0);
        }

        internal static void Awake(int first)
        {
            foreach (MonoBehaviour b in Behaviours(objects.Skip(first)))
                Send(b, "Awake");
        }

        static List<MonoBehaviour> Behaviours(IEnumerable<GameObject> from)
        {
            return from.Where(g => g.live).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }

        static void Drop(GameObject g)
        {
            if (g.dead)
                return;
            foreach (Behaviour b in g.components.OfType<Behaviour>().Where(b => b.enabled))
                Send(b, "OnDisable");
            g.dead = true;
            objects.Remove(g);
            foreach (Transform child in g.transform.children)
                Drop(child.gameObject);
        }

        internal static void Send(Component c, string message, params object[] args)
        {
            var key = Tuple.Create(c.GetType(), message);
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
                methods[key] = m = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                if (m != null)
                    m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }
    }
}
