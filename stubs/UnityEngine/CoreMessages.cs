// Stand-in for Unity's message dispatch (Awake, Start, Update... called by name on the most derived declaration).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly ConcurrentDictionary<(Type, string, string), MethodInfo> cache = new ConcurrentDictionary<(Type, string, string), MethodInfo>();

        // Walks from the runtime type upward and returns the first declaration of `name`
        // whose parameters are exactly `parameters` (null when none is found).
        internal static MethodInfo Find(Type type, string name, params Type[] parameters)
        {
            var key = (type, name, parameters.Length == 0 ? "" : string.Join(",", parameters.Select(p => p.FullName)));
            return cache.GetOrAdd(key, _ =>
            {
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var m in t.GetMethods(Declared))
                        if (m.Name == name && !m.IsGenericMethodDefinition
                            && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(parameters))
                            return m;
                return null;
            });
        }

        internal static bool Has(Object target, string name) => Find(target.GetType(), name) != null;

        // Calls the message if the type declares it; an exception is logged, not thrown.
        // A Start/Awake that returns IEnumerator on a MonoBehaviour is run as a coroutine.
        internal static void Send(Object target, string name, params object[] args)
        {
            var types = args.Length == 0 ? Type.EmptyTypes : args.Select(a => a.GetType()).ToArray();
            var m = Find(target.GetType(), name, types);
            if (m == null) return;
            object result;
            try
            {
                result = m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return;
            }
            if (result is IEnumerator routine && target is MonoBehaviour mb && !mb.destroyed && mb.gameObject.activeInHierarchy)
                Coroutines.Start(mb, routine);
        }

        // Calls a method found by name with 0 or 1 argument; used by Invoke and animation events.
        internal static void Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }
    }
}
