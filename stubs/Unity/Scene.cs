// Stand-in for the Unity engine (UnityEngine): not a Unity API. It loads a scene as a made one would hold it,
// and runs its frames of 1/60 s: Start, Update, coroutines, tweens, destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Scene
    {
        public const float frameTime = 1f / 60;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();

        /// <summary>
        /// The active scene's root objects.
        /// </summary>
        public static IEnumerable<GameObject> Roots => objects.Where(o => o.transform.parent == null && !o.isPrefab).ToArray();

        /// <summary>
        /// Builds a root object with component T, lets setup do what the scene's inspector would, and activates it.
        /// Every serialized field left null is filled as a made scene would hold it: a component gets a child named
        /// after the field (a prefab, outside the scene, where the name holds "prefab"; a type in subclasses stands
        /// for its base type), lists are empty, strings "".
        /// </summary>
        public static T Load<T>(Action<T> setup = null, params Type[] subclasses) where T : Component
        {
            return (T)Create(typeof(T), typeof(T).Name, null, c => setup?.Invoke((T)c), subclasses);
        }

        /// <summary>
        /// An object of that name under parent, with a component of that type filled as Load fills it.
        /// </summary>
        public static Component Create(Type type, string name, Transform parent, Action<Component> setup = null, params Type[] subclasses)
        {
            var gameObject = new GameObject(name) { active = false };
            gameObject.transform.Reparent(parent);
            Component component = gameObject.AddComponent(type);
            Fill(component, subclasses);
            setup?.Invoke(component);
            gameObject.SetActive(true);
            return component;
        }

        private static void Fill(Component component, Type[] subclasses)
        {
            foreach (FieldInfo field in Serializer.SerializedFields(component.GetType()))
            {
                Type type = field.FieldType;
                if (field.GetValue(component) != null)
                {
                    continue;
                }
                object value = null;
                if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                {
                    bool isPrefab = field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
                    var child = new GameObject(field.Name) { isPrefab = isPrefab };
                    child.transform.Reparent(isPrefab ? null : component.transform);
                    value = child;
                    if (typeof(Transform).IsAssignableFrom(type))
                    {
                        value = child.transform;
                    }
                    else if (type != typeof(GameObject))
                    {
                        Type used = subclasses.FirstOrDefault(type.IsAssignableFrom) ?? type;
                        value = child.AddComponent(used);
                        Fill((Component)value, subclasses);
                    }
                }
                else if (type == typeof(string))
                {
                    value = "";
                }
                else if (Serializer.IsList(type) || Serializer.IsSerializableClass(type))
                {
                    value = Activator.CreateInstance(type);
                }
                field.SetValue(component, value);
            }
        }

        /// <summary>
        /// One frame.
        /// </summary>
        public static void Step()
        {
            MonoBehaviour[] behaviours = Live().ToArray();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
            {
                if (IsLive(behaviour))
                {
                    behaviour.started = true;
                    behaviour.SendMessage("Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(IsLive))
            {
                behaviour.SendMessage("Update");
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                foreach (Coroutine coroutine in behaviour.coroutines.ToArray())
                {
                    if (!coroutine.done)
                    {
                        coroutine.Step();
                    }
                }
            }
            DG.Tweening.DOTween.Update(Time.deltaTime);
            foreach (Object obj in destroyQueue.ToArray())
            {
                DestroyNow(obj);
            }
            destroyQueue.Clear();
        }

        /// <summary>
        /// The frames of that many seconds.
        /// </summary>
        public static void Run(float seconds)
        {
            for (int i = 0; i < Mathf.RoundToInt(seconds / frameTime); i++)
            {
                Step();
            }
        }

        /// <summary>
        /// Unloads everything: objects, tweens and the time scale.
        /// </summary>
        public static void Clear()
        {
            foreach (GameObject gameObject in objects.ToArray())
            {
                DestroyNow(gameObject);
            }
            objects.Clear();
            destroyQueue.Clear();
            DG.Tweening.DOTween.KillAll();
            Time.timeScale = 1;
        }

        private static bool IsLive(MonoBehaviour behaviour)
        {
            return !behaviour.destroyed && behaviour.enabled && behaviour.awoken && behaviour.gameObject.activeInHierarchy;
        }

        private static IEnumerable<MonoBehaviour> Live()
        {
            return Roots.SelectMany(Hierarchy).SelectMany(o => o.GetComponents<MonoBehaviour>()).Where(IsLive);
        }

        private static IEnumerable<GameObject> Hierarchy(GameObject gameObject)
        {
            yield return gameObject;
            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                foreach (GameObject descendant in Hierarchy(child.gameObject))
                {
                    yield return descendant;
                }
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject gameObject)
            {
                foreach (Transform child in gameObject.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component component in gameObject.components.ToArray())
                {
                    DestroyNow(component);
                }
                gameObject.transform.Reparent(null);
                objects.Remove(gameObject);
            }
            else if (obj is MonoBehaviour behaviour)
            {
                if (behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.OnBecameInactive();
                }
                if (behaviour.awoken)
                {
                    behaviour.SendMessage("OnDestroy");
                }
            }
            if (obj is Component c && !(obj is Transform))
            {
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
        }
    }
}
