// A stand-in for the Unity engine: objects, components and their life cycle (the frame loop is in Host.cs).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private string _name;
        internal bool destroyed;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        /// <summary>
        /// A destroyed object compares equal to null.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => o != null;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && this == null;

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// The casts mean only a GameObject can be copied here, and a component or another Object
        /// makes it throw; Unity's Instantiate clones any Object.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)(Object)Host.Clone((GameObject)(Object)original, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)(Object)Host.Clone((GameObject)(Object)original, go =>
            {
                go.transform.position = position;
                go.transform.rotation = rotation;
            });
        }

        /// <summary>
        /// The object goes at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) => Host.destroyQueue.Add((GameObject)obj);

        /// <summary>
        /// The stand-in never changes scene, so nothing more is needed.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        /// <summary>
        /// Only components are searched, so asking for GameObject gives null here, whereas Unity
        /// can return a GameObject.
        /// </summary>
        public static T FindFirstObjectByType<T>() where T : Object
        {
            foreach (GameObject go in Host.objects)
            {
                if (!go.activeInHierarchy) continue;
                T found = go.GetComponent<T>();
                if (found != null) return found;
            }
            return null;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene;

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            if (Host.running) Host.Add(this);
        }

        internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// On an object of the running scene the new component wakes at once; on any other the
        /// editor's Reset runs, as when a designer adds it.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            if (!inScene)
                Host.Send(component, "Reset");
            else if (activeInHierarchy)
                Host.Wake(component);
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found && !component.destroyed) return found;
            }
            return default;
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (inScene && was != activeInHierarchy)
                Host.Activate(this, value);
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

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(transform, found);
            return found.ToArray();
        }

        private static void Collect<T>(Transform t, List<T> found)
        {
            foreach (Component component in t.gameObject.components)
            {
                if (component is T c) found.Add(c);
            }
            foreach (Transform child in t.children)
            {
                if (child.gameObject.activeSelf) Collect(child, found);
            }
        }

        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && mb.awoken && gameObject.activeInHierarchy)
                    Host.Send(mb, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        /// <summary>
        /// Runs at once to the first yield; the frame loop goes on with it from there.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(this, routine);
            Host.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) => routine.stopped = true;
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool stopped;
        internal double resumeAt;
        internal int steppedFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            _stack.Push(routine);
        }

        /// <summary>
        /// Goes on to the next yield; a yielded IEnumerator runs inside and is waited for.
        /// </summary>
        internal void Step()
        {
            steppedFrame = Host.frame;
            while (_stack.Count > 0 && !stopped)
            {
                IEnumerator top = _stack.Peek();
                if (!Host.Call(() => top.MoveNext()))
                {
                    _stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator inner)
                {
                    _stack.Push(inner);
                    continue;
                }
                resumeAt = top.Current is WaitForSeconds wait ? Host.time + wait.seconds : 0;
                return;
            }
            stopped = true;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Positions are world positions; a child's is its parent's plus its local one. Parent
    /// rotation and scale are not applied.
    /// </summary>
    public class Transform : Component
    {
        private Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        public Vector3 localEulerAngles
        {
            get => new Vector3(0f, 0f, rotation.z);
            set => rotation = Quaternion.Euler(value.x, value.y, value.z);
        }

        /// <summary>
        /// Setting it keeps the world position.
        /// </summary>
        public Transform parent
        {
            get => _parent;
            set
            {
                Vector3 world = position;
                _parent?.children.Remove(this);
                _parent = value;
                _parent?.children.Add(this);
                position = world;
            }
        }
    }

    public static class Time
    {
        /// <summary>
        /// Every frame counts as exactly a sixtieth of a second, whereas Unity reports the measured
        /// time of the last frame.
        /// </summary>
        public static float deltaTime => 1f / 60f;
    }

    public static class Debug
    {
        public static void Log(object message) => Host.Out.WriteLine(message);
        public static void LogWarning(object message) => Host.Out.WriteLine("Warning: " + message);
        public static void LogError(object message) => Host.Out.WriteLine("Error: " + message);
    }

    public sealed class HeaderAttribute : System.Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public sealed class SerializeField : System.Attribute
    {
    }

    public sealed class CreateAssetMenuAttribute : System.Attribute
    {
        public string fileName;
        public string menuName;
    }
}
