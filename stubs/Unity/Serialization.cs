// Stand-in for the Unity engine (UnityEngine): the serializer's rules, as Instantiate and scene loading use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serializer
    {
        /// <summary>
        /// The fields Unity serializes: public or [SerializeField], of a type it can serialize.
        /// </summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (; type != null && type != typeof(Object) && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Readonly fields are not excluded here, unlike Unity, which never serializes
                    // them.
                    if (!field.IsDefined(typeof(NonSerializedAttribute)) && (field.IsPublic || field.IsDefined(typeof(SerializeField))) && IsSerializable(field.FieldType))
                    {
                        yield return field;
                    }
                }
            }
        }

        internal static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        private static bool IsSerializable(Type type)
        {
            // Every value type passes here, unlike Unity, which serializes primitives, enums, its
            // own structs and structs marked [Serializable] only.
            return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || IsList(type)
                || IsSerializableClass(type);
        }

        internal static bool IsSerializableClass(Type type)
        {
            return type.IsClass && type != typeof(object) && !typeof(Delegate).IsAssignableFrom(type) && !typeof(IDictionary).IsAssignableFrom(type)
                && !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (FieldInfo field in SerializedFields(source.GetType()))
            {
                field.SetValue(target, CopyValue(field.GetValue(source), map));
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out object copied) ? copied : obj;
            }
            object copy = Activator.CreateInstance(value.GetType(), true);
            if (value is IList list)
            {
                foreach (object item in list)
                {
                    ((IList)copy).Add(CopyValue(item, map));
                }
            }
            else if (!(value is UnityEventBase))
            {
                CopyFields(value, copy, map);
            }
            return copy;
        }
    }
}
