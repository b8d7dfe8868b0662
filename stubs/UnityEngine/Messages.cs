// Part of the Unity stand-in: finds and calls Unity messages (Awake, Update, ...) by name, private ones too, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string), MethodInfo> _cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (_cache.TryGetValue((type, name), out var cached))
                return cached;
            MethodInfo found = null;
            for (var t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(Flags))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                    {
                        if (found == null || m.GetParameters().Length < found.GetParameters().Length)
                            found = m;
                    }
                }
            }
            _cache[(type, name)] = found;
            return found;
        }

        internal static bool Has(object target, string name) => Find(target.GetType(), name) != null;

        // Calls the message; a thrown exception is logged and swallowed, as Unity does.
        internal static object Invoke(object target, string name, object arg)
        {
            var method = Find(target.GetType(), name);
            if (method == null)
                return null;
            try
            {
                var parameters = method.GetParameters();
                var result = method.Invoke(target, parameters.Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                    mb.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static IEnumerator InvokeForEnumerator(object target, string name, object arg)
        {
            var method = Find(target.GetType(), name);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + name + "' couldn't be started!");
                return null;
            }
            var parameters = method.GetParameters();
            try
            {
                return method.Invoke(target, parameters.Length == 0 ? null : new[] { arg }) as IEnumerator;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }
}
