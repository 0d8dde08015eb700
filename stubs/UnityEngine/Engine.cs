// Stand-in for Unity's engine core: objects, components, behaviours, coroutines, the frame loop and scenes.
// Not the engine: just enough for the scripts to live their life cycle; whoever runs the frames decides whether to sleep.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        internal virtual bool Dead { get { return destroyed; } }

        // As in Unity, a destroyed object compares equal to null
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.Dead, bNull = (object)b == null || b.Dead;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return base.Equals(other); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject clone = original.Clone(parent);
            clone.name = original.name + "(Clone)";
            return clone;
        }

        public static void Destroy(GameObject obj)
        {
            if (obj == null)
                return;
            // Unlike Unity, which destroys at the end of the frame, the object and its children
            // test equal to null at once, and it leaves its parent straight away.
            obj.transform.SetParent(null);
            obj.Kill();
            Engine.objects.RemoveAll(o => o.destroyed);
        }

        public static void DestroyImmediate(GameObject obj) { Destroy(obj); }

        public static void DontDestroyOnLoad(GameObject obj) { obj.keep = true; }
    }

    public class GameObject : Object
    {
        internal bool active = true, keep;
        internal List<Component> components = new List<Component>();
        public RectTransform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<RectTransform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public void SetActive(bool value) { active = value; }

        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // Unlike Unity, which calls Awake as soon as a component is added to an active object,
            // this stub calls Awake only for objects that a scene build creates.
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        // Self first, then depth first
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = components.OfType<T>().ToList();
            foreach (Transform child in transform.children)
                found.AddRange(child.gameObject.GetComponentsInChildren<T>());
            return found.ToArray();
        }

        internal GameObject Clone(Transform parent)
        {
            GameObject copy = new GameObject(name);
            copy.active = active;
            // Components are copied member by member, so fields that point at the original's
            // children still point there, where Unity would point them at the clone's.
            copy.components = components.Select(c => c.Copy()).ToList();
            copy.components.ForEach(c => c.gameObject = copy);
            copy.transform = (RectTransform)copy.components[0];
            copy.transform.SetParent(parent);
            foreach (Transform child in transform.children)
                child.gameObject.Clone(copy.transform);
            return copy;
        }

        internal void Kill()
        {
            destroyed = true;
            foreach (Transform child in transform.children)
                child.gameObject.Kill();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        internal override bool Dead { get { return gameObject.destroyed; } }
        public RectTransform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        internal virtual Component Copy() { return (Component)MemberwiseClone(); }
    }

    public class Transform : Component
    {
        public Transform parent;
        internal List<Transform> children = new List<Transform>();

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public Transform Find(string name) { return children.FirstOrDefault(c => c.gameObject.name == name); }

        public void SetParent(Transform newParent)
        {
            if (parent != null)
                parent.children.Remove(this);
            parent = newParent;
            if (parent != null)
                parent.children.Add(this);
        }

        internal override Component Copy()
        {
            Transform copy = (Transform)base.Copy();
            copy.parent = null;
            copy.children = new List<Transform>();
            return copy;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta, localPosition;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        // Runs the routine to its first yield at once
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { routine = routine, owner = this };
            coroutine.Resume();
            if (!coroutine.done)
                Engine.coroutines.Add(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine) { coroutine.done = true; }

        internal void Call(string message)
        {
            MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
                method.Invoke(this, null);
        }
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        double resumeAt;

        internal void Resume()
        {
            // Unity also stops a coroutine when its object is deactivated; here only
            // StopCoroutine, the owner's destruction or the routine's end stops it.
            done = done || owner.Dead || !routine.MoveNext();
            WaitForSeconds wait = done ? null : routine.Current as WaitForSeconds;
            if (wait != null)
                resumeAt = Engine.clock + wait.seconds;
        }

        internal bool Ready()
        {
            WaitUntil until = routine.Current as WaitUntil;
            if (routine.Current is WaitForSeconds)
                return Engine.clock >= resumeAt;
            return until == null || until.predicate();
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitUntil
    {
        internal Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public static class Time
    {
        /// <summary>
        /// A fixed step, unlike Unity's measured frame time, so fades and waits count frames even
        /// when the host falls behind real time.
        /// </summary>
        public static float deltaTime { get { return 1f / 60; } }
    }

    // The frame loop: the game clock runs at 60 frames a second
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static double clock;

        // An empty world, as when the program starts
        public static void Reset()
        {
            objects.ForEach(o => o.destroyed = true);
            objects.Clear();
            coroutines.Clear();
            clock = 0;
        }

        // A pending scene load, Start once before the first Update, Update, then the coroutines
        public static void Frame()
        {
            SceneManager.LoadPending();
            clock += Time.deltaTime;
            List<MonoBehaviour> behaviours = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started && !b.Dead))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.Dead))
                behaviour.Call("Update");
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (!coroutine.done && (coroutine.owner.Dead || coroutine.Ready()))
                    coroutine.Resume();
            }
            coroutines.RemoveAll(c => c.done);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        // Whoever hosts the game registers the code that builds each scene
        public static Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static Scene active;
        static int pending = -1;

        public static void LoadScene(int buildIndex) { pending = buildIndex; }
        public static void LoadSceneAsync(int buildIndex) { pending = buildIndex; }
        public static Scene GetActiveScene() { return active; }

        // The old scene goes, but for what DontDestroyOnLoad keeps; fields are set before Awake, as a scene file sets them
        internal static void LoadPending()
        {
            if (pending < 0)
                return;
            active.buildIndex = pending;
            pending = -1;
            foreach (GameObject root in Engine.objects.Where(o => o.transform.parent == null && !o.keep).ToList())
                root.Kill();
            Engine.objects.RemoveAll(o => o.destroyed);
            int first = Engine.objects.Count;
            scenes[active.buildIndex]();
            // Unlike Unity, Awake runs here even on objects that start inactive.
            foreach (MonoBehaviour behaviour in Engine.objects.Skip(first).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList())
            {
                if (!behaviour.Dead)
                    behaviour.Call("Awake");
            }
        }
    }
}
