// Stand-in for the Unity engine (not Unity's code): objects, components, their lifecycle and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum FindObjectsInactive { Exclude, Include }

    public enum FindObjectsSortMode { None, InstanceID }

    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        /// <summary>
        /// Only GameObjects are destroyed, and at once; Unity also destroys components and defers
        /// destruction to the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            (obj as GameObject)?.DestroyNow();
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // The cast makes a Component argument throw here, whereas Unity accepts components.
            Transform root = ((GameObject)target).transform;
            while (root.parent != null)
            {
                root = root.parent;
            }

            root.gameObject.keepOnLoad = true;
        }

        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode)
            where T : Object
        {
            // The sort mode is ignored, and results come in GameObject creation order.
            return GameObject.all
                .Where(go => findObjectsInactive == FindObjectsInactive.Include || go.activeInHierarchy)
                .SelectMany(go => go.components.OfType<T>())
                .ToArray();
        }

        public override string ToString() => name;
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad;

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform, unlike Unity, where only UI objects do.
            transform = new RectTransform();
            Attach(transform);
            all.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy =>
            activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            (component as Behaviour)?.Refresh();
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy)
            {
                return default;
            }

            T own = GetComponent<T>();
            return own != null
                ? own
                : transform.children.Select(child => child.gameObject.GetComponentInChildren<T>())
                    .FirstOrDefault(found => found != null);
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
            {
                return;
            }

            activeSelf = value;
            Propagate();
        }

        internal void Propagate()
        {
            foreach (Behaviour behaviour in components.OfType<Behaviour>().ToArray())
            {
                behaviour.Refresh();
            }

            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.Propagate();
            }
        }

        internal void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }

            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.DestroyNow();
            }

            foreach (Behaviour behaviour in components.OfType<Behaviour>())
            {
                behaviour.Shutdown();
            }

            destroyed = true;
            all.Remove(this);
            transform.SetParent(null);
        }

        private void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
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

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public Vector3 localPosition { get; set; }

        /// <summary>Position in screen space: the local positions of this transform and its parents added up.</summary>
        public Vector3 position => parent == null ? localPosition : parent.position + localPosition;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public int GetSiblingIndex() => parent?.children.IndexOf(this) ?? 0;

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        public void SetAsLastSibling()
        {
            if (parent != null)
            {
                parent.children.Remove(this);
                parent.children.Add(this);
            }
        }
    }

    /// <summary>Every object of this stand-in has one; its rect is its size around its pivot.</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get; set; }

        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    }

    public class Behaviour : Component
    {
        private bool enabledValue = true;
        internal bool awoken;
        internal bool started;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                enabledValue = value;
                Refresh();
            }
        }

        public bool isActiveAndEnabled { get; private set; }

        /// <summary>Calls Awake, OnEnable and OnDisable as the object's state asks, as Unity does.</summary>
        internal void Refresh()
        {
            // In Unity, AddComponent on an active object calls Awake at once; here, while a scene
            // builder runs, these calls wait until Host propagates the new scene.
            if (destroyed || Host.building)
            {
                return;
            }

            bool active = gameObject.activeInHierarchy;
            if (active && !awoken)
            {
                awoken = true;
                Call("Awake");
            }

            bool live = active && enabledValue && !destroyed;
            if (live != isActiveAndEnabled)
            {
                isActiveAndEnabled = live;
                Call(live ? "OnEnable" : "OnDisable");
            }
        }

        internal void Shutdown()
        {
            if (isActiveAndEnabled)
            {
                isActiveAndEnabled = false;
                Call("OnDisable");
            }

            if (awoken)
            {
                Call("OnDestroy");
            }

            destroyed = true;
        }

        internal void Call(string message)
        {
            MethodInfo method = GetType().GetMethod(
                message,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                Type.EmptyTypes);

            try
            {
                method?.Invoke(this, null);
            }
            catch (TargetInvocationException exception)
            {
                Debug.LogError(exception.InnerException);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            Coroutine.running.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
            }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        /// <summary>
        /// Awake and OnEnable are not called on the new instance, whereas Unity's CreateInstance
        /// calls both.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type);
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForSecondsRealtime
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time) => seconds = time;
    }

    /// <summary>A running coroutine: a stack of iterators that waits for a frame, a time, a load or another coroutine.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private readonly MonoBehaviour owner;
        private object waitingFor;
        private float seconds;
        private bool realtime;
        private int steppedFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Tick()
        {
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                done = true;
            }

            if (done || steppedFrame == Host.frameCount)
            {
                return;
            }

            if (seconds > 0f)
            {
                seconds -= realtime ? Time.unscaledDeltaTime : Time.deltaTime;
                if (seconds > 0f)
                {
                    return;
                }
            }

            if (waitingFor is AsyncOperation { isDone: false } || waitingFor is Coroutine { done: false })
            {
                return;
            }

            Step();
        }

        internal void Step()
        {
            steppedFrame = Host.frameCount;
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    continue;
                }

                if (top.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }

                waitingFor = top.Current;
                seconds = waitingFor is WaitForSeconds wait ? wait.seconds
                    : waitingFor is WaitForSecondsRealtime realtimeWait ? realtimeWait.seconds : 0f;
                realtime = waitingFor is WaitForSecondsRealtime;
                return;
            }

            done = true;
        }
    }

    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) => this.loadType = loadType;

        public RuntimeInitializeLoadType loadType { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public sealed class MinAttribute : Attribute
    {
        public MinAttribute(float min)
        {
        }
    }

    public sealed class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines, int maxLines)
        {
        }
    }

    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }

        public string menuName { get; set; }
    }

    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    /// <summary>
    /// This attribute has no effect here; Unity adds the required component automatically, and
    /// likewise enforces DisallowMultipleComponent, which is also ignored here.
    /// </summary>
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
        }
    }
}
