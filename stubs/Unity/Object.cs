// Stand-in for the Unity engine (UnityEngine): objects, game objects, components, messages and coroutines.
// A small working runtime driven by Scene's frames; only the members the project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Only the name is returned, unlike Unity, which also appends the object's type in
            // parentheses.
            return name;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        /// <summary>
        /// Copies the object's hierarchy: serialized fields are copied, references inside it point at the copies.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>();
            GameObject copy = source.CloneTree(map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component component)
                {
                    Serializer.CopyFields(component, pair.Value, map);
                }
                else
                {
                    ((GameObject)pair.Value).isPrefab = false;
                }
            }
            copy.transform.Reparent(parent);
            if (copy.activeInHierarchy)
            {
                copy.Activate();
            }
            return (T)map[original];
        }

        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                Scene.destroyQueue.Add(obj);
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        internal bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            // Every game object gets a RectTransform here, unlike Unity, where a new GameObject
            // gets a plain Transform.
            transform = new RectTransform();
            transform.Attach(this);
            components.Add(transform);
            Scene.objects.Add(this);
        }

        public Transform transform { get; }

        public GameObject gameObject => this;

        public bool activeSelf => active;

        public bool activeInHierarchy => active && !destroyed
            && (transform.parent == null ? !isPrefab : transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy)
            {
                Activate();
            }
            else if (was && !activeInHierarchy)
            {
                Deactivate();
            }
        }

        internal void Activate()
        {
            foreach (Component component in components.ToArray())
            {
                if (activeInHierarchy)
                {
                    component.OnBecameActive();
                }
            }
            foreach (Transform child in transform.children.ToArray())
            {
                if (child.gameObject.activeInHierarchy)
                {
                    child.gameObject.Activate();
                }
            }
        }

        internal void Deactivate()
        {
            foreach (Component component in components.ToArray())
            {
                component.OnBecameInactive();
            }
            foreach (Transform child in transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    child.gameObject.Deactivate();
                }
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.Attach(this);
            components.Add(component);
            if (activeInHierarchy)
            {
                component.OnBecameActive();
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return GetComponents<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed).OfType<T>().ToArray();
        }

        internal GameObject CloneTree(Dictionary<object, object> map)
        {
            var copy = new GameObject(name) { active = active, isPrefab = true };
            map[this] = copy;
            map[transform] = copy.transform;
            foreach (Component component in components.Where(c => c != transform))
            {
                var componentCopy = (Component)Activator.CreateInstance(component.GetType(), true);
                componentCopy.Attach(copy);
                copy.components.Add(componentCopy);
                map[component] = componentCopy;
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.CloneTree(map).transform.Reparent(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        private GameObject owner;

        public GameObject gameObject => owner;

        public Transform transform => owner.transform;

        public override string name
        {
            get => owner.name;
            set => owner.name = value;
        }

        internal void Attach(GameObject gameObject)
        {
            owner = gameObject;
        }

        internal virtual void OnBecameActive()
        {
        }

        internal virtual void OnBecameInactive()
        {
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (gameObject.activeInHierarchy)
                {
                    if (value)
                    {
                        OnBecameActive();
                    }
                    else
                    {
                        OnBecameInactive();
                    }
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal bool awoken;
        internal bool started;

        internal override void OnBecameActive()
        {
            if (!awoken)
            {
                awoken = true;
                SendMessage("Awake");
            }
            if (enabled && gameObject.activeInHierarchy)
            {
                SendMessage("OnEnable");
            }
        }

        internal override void OnBecameInactive()
        {
            // This also runs when a script is disabled through enabled = false, so disabling stops
            // its coroutines, unlike Unity, which stops coroutines on deactivating the game object
            // but keeps them running on a disabled script.
            StopAllCoroutines();
            if (enabled && awoken)
            {
                SendMessage("OnDisable");
            }
        }

        /// <summary>
        /// Calls the script's method of that name, as Unity sends its messages; an exception is logged.
        /// </summary>
        public void SendMessage(string methodName)
        {
            // Only this script is searched, unlike Unity's SendMessage, which calls the method on
            // every MonoBehaviour of the game object.
            var key = (GetType(), methodName);
            if (!messageCache.TryGetValue(key, out MethodInfo method))
            {
                for (Type type = GetType(); type != null && method == null; type = type.BaseType)
                {
                    method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messageCache[key] = method;
            }
            try
            {
                // A missing method is skipped silently here, unlike Unity's default, which logs an
                // error when no receiver has the method.
                method?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine != null)
            {
                coroutine.done = true;
                coroutines.Remove(coroutine);
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in coroutines)
            {
                coroutine.done = true;
            }
            coroutines.Clear();
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// A running coroutine: a stack of enumerators, stepped once a frame.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private readonly MonoBehaviour owner;
        private float wait;
        private Coroutine waitFor;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Step()
        {
            if (waitFor != null && !waitFor.done)
            {
                return;
            }
            waitFor = null;
            if (wait > 0)
            {
                wait -= Time.deltaTime;
                if (wait > 0)
                {
                    return;
                }
            }
            try
            {
                while (stack.Count > 0 && !done)
                {
                    IEnumerator top = stack.Peek();
                    if (!top.MoveNext())
                    {
                        stack.Pop();
                        continue;
                    }
                    if (done)
                    {
                        return;
                    }
                    object current = top.Current;
                    if (current is IEnumerator nested)
                    {
                        stack.Push(nested);
                        continue;
                    }
                    if (current is WaitForSeconds waitForSeconds)
                    {
                        wait = waitForSeconds.seconds;
                    }
                    else if (current is Coroutine coroutine)
                    {
                        waitFor = coroutine;
                    }
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            done = true;
            owner.coroutines.Remove(this);
        }
    }
}
