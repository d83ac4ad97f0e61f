// Stand-in for the Unity editor (UnityEditor): an inspector's target and its GUI pass; the host draws it.
using System;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CustomEditor : Attribute
    {
        public readonly Type inspectedType;
        public readonly bool editorForChildClasses;

        public CustomEditor(Type inspectedType, bool editorForChildClasses = false)
        {
            this.inspectedType = inspectedType;
            this.editorForChildClasses = editorForChildClasses;
        }
    }

    public class Editor : UnityEngine.Object
    {
        public UnityEngine.Object target;

        /// <summary>
        /// The default inspector: the serialized fields, which the host edits with its set command.
        /// </summary>
        public virtual void OnInspectorGUI()
        {
        }
    }
}
