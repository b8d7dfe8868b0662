// Part of the Unity stand-in: what Unity's serializer does to objects at runtime (default values for serialized
// fields, and the field copy behind Instantiate with references inside the copied hierarchy remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// SerializedFields picks the fields Unity would serialize, cached per type, and FillDefaults
    /// and Copy walk only those. Copy clones plain data deeply but never clones a
    /// UnityEngine.Object: a reference found in remap becomes its mapped copy and any other stays
    /// shared, so a field pointing at a child of the copied hierarchy ends up pointing at the
    /// clone's child.
    /// </summary>
    internal static class Serializer
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        /// <summary>
        /// Nesting stops below depth 7 here, where Unity's serialization depth limit is 10 levels.
        /// </summary>
        private const int MaxDepth = 7;
        private static readonly Dictionary<Type, List<FieldInfo>> _fields = new Dictionary<Type, List<FieldInfo>>();

        internal static List<FieldInfo> SerializedFields(Type type)
        {
            if (_fields.TryGetValue(type, out var list))
                return list;
            list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(Flags))
                {
                    if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
                        continue;
                    bool marked = f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(SerializeReference), true);
                    if ((f.IsPublic || marked) && IsSerializable(f.FieldType, 0))
                        list.Add(f);
                }
            }
            _fields[type] = list;
            return list;
        }

        internal static bool IsSerializable(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            if (depth > 1)
                return false;
            if (t.IsArray)
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), depth + 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializable(t.GetGenericArguments()[0], depth + 1);
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || t.IsPointer)
                return false;
            if (t.IsValueType)
                return t.Namespace != null && t.Namespace.StartsWith("UnityEngine") || t.IsDefined(typeof(SerializableAttribute), false);
            return t.IsDefined(typeof(SerializableAttribute), false) && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>));
        }

        private static object New(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        // Serialized strings, arrays, lists and serializable classes are never null after Unity loads an object.
        internal static void FillDefaults(object obj) => FillDefaults(obj, 0);

        private static void FillDefaults(object obj, int depth)
        {
            if (depth > MaxDepth)
                return;
            foreach (var f in SerializedFields(obj.GetType()))
            {
                var t = f.FieldType;
                if (t.IsValueType || typeof(Object).IsAssignableFrom(t))
                    continue;
                var value = f.GetValue(obj);
                if (value == null)
                {
                    if (t == typeof(string))
                        value = "";
                    else if (t.IsArray)
                        value = Array.CreateInstance(t.GetElementType(), 0);
                    else if (depth < MaxDepth)
                        value = New(t);
                    else
                        continue;
                    f.SetValue(obj, value);
                }
                if (!t.IsArray && t != typeof(string) && !(value is IList))
                    FillDefaults(value, depth + 1);
            }
        }

        internal static void Copy(object src, object dst, IDictionary<Object, Object> remap) => Copy(src, dst, remap, 0);

        private static void Copy(object src, object dst, IDictionary<Object, Object> remap, int depth)
        {
            foreach (var f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, remap, depth));
        }

        private static object CopyValue(object value, Type type, IDictionary<Object, Object> remap, int depth)
        {
            if (value == null)
                return null;
            if (value is Object o)
                return remap != null && remap.TryGetValue(o, out var mapped) ? mapped : o;
            var t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string)
                return value;
            if (depth > MaxDepth)
                return null;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), t.GetElementType(), remap, depth + 1), i);
                return copy;
            }
            if (value is IList list && t.IsGenericType)
            {
                var copy = (IList)New(t);
                var element = t.GetGenericArguments()[0];
                foreach (var item in list)
                    copy.Add(CopyValue(item, element, remap, depth + 1));
                return copy;
            }
            if (t.IsValueType)
            {
                var boxed = RuntimeHelpers.GetUninitializedObject(t);
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(boxed, CopyValue(f.GetValue(value), f.FieldType, remap, depth + 1));
                return boxed;
            }
            var instance = New(t);
            Copy(value, instance, remap, depth + 1);
            return instance;
        }
    }
}
