// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform, with no layout engine.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        public Vector3 position
        {
            // World position is the sum of local positions up the chain of parents, ignoring
            // parent rotation and scale, which Unity applies.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Vector3 eulerAngles
        {
            // Angles add per axis here, while Unity composes parent and child rotations.
            get => parent == null ? localEulerAngles : parent.eulerAngles + localEulerAngles;
            set => localEulerAngles = parent == null ? value : value - parent.eulerAngles;
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// worldPositionStays is ignored and localPosition is kept, so the world position follows
        /// the new parent; Unity does that only when the argument is false.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            bool was = gameObject.activeInHierarchy;
            Reparent(newParent);
            bool now = gameObject.activeInHierarchy;
            if (!was && now)
            {
                gameObject.Activate();
            }
            else if (was && !now)
            {
                gameObject.Deactivate();
            }
        }

        internal void Reparent(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        [SerializeField]
        private Vector2 size = new Vector2(100, 100);

        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector2 sizeDelta
        {
            get => size;
            set
            {
                if (size == value)
                {
                    return;
                }
                size = value;
                foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
                {
                    if (behaviour.awoken && gameObject.activeInHierarchy)
                    {
                        behaviour.SendMessage("OnRectTransformDimensionsChange");
                    }
                }
            }
        }

        private Vector2 ParentSize => parent is RectTransform rectParent ? rectParent.rect.size : Vector2.zero;

        public Rect rect
        {
            get
            {
                Vector2 rectSize = size + (anchorMax - anchorMin) * ParentSize;
                return new Rect(-pivot.x * rectSize.x, -pivot.y * rectSize.y, rectSize.x, rectSize.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float value)
        {
            Vector2 stretch = (anchorMax - anchorMin) * ParentSize;
            Vector2 delta = size;
            if (axis == Axis.Horizontal)
            {
                delta.x = value - stretch.x;
            }
            else
            {
                delta.y = value - stretch.y;
            }
            sizeDelta = delta;
        }

        private T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }
    }
}
