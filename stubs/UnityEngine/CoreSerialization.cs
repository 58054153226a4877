// Stand-in for what Unity's serializer gives a component's fields: empty arrays/lists, serializable class and UnityEvent instances, and blank placeholders for engine references a scene would hold.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

#pragma warning disable SYSLIB0050 // [NonSerialized] and [Serializable] are read the way Unity's serializer reads them

namespace UnityEngine
{
    internal static class Serialization
    {
        private const int MaxDepth = 7;
        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> fieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> engineFieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();
        private static readonly ConcurrentDictionary<Type, Type> concreteCache = new ConcurrentDictionary<Type, Type>();
        private static readonly Assembly standIn = typeof(Object).Assembly;

        // Public instance fields not [NonSerialized], and non-public ones marked [SerializeField], base classes
        // included (readonly fields and delegates are not serialized).
        internal static FieldInfo[] SerializedFields(Type type) => fieldCache.GetOrAdd(type, t =>
        {
            var list = new List<FieldInfo>();
            for (var cur = t; cur != null && cur != typeof(object); cur = cur.BaseType)
                foreach (var f in cur.GetFields(Declared))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) list.Add(f);
                }
            return list.ToArray();
        });

        // What Instantiate copies: a game type's serialized fields; for an engine type (defined here)
        // its whole state below Component/Behaviour, less delegates and [NonSerialized] runtime fields.
        internal static FieldInfo[] CloneFields(Type type) => type.Assembly != standIn ? SerializedFields(type) : engineFieldCache.GetOrAdd(type, t =>
        {
            var list = new List<FieldInfo>();
            for (var cur = t; cur != null && cur != typeof(object) && cur != typeof(Object) && cur != typeof(Component)
                && cur != typeof(Behaviour) && cur != typeof(MonoBehaviour); cur = cur.BaseType)
                foreach (var f in cur.GetFields(Declared))
                    if (!f.IsLiteral && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)) list.Add(f);
            return list.ToArray();
        });

        // A user class that Unity serializes inline: [Serializable], not an engine object, not a system type.
        internal static bool IsSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && !t.IsArray && t != typeof(string)
            && (t.Attributes & TypeAttributes.Serializable) != 0
            && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
            && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        internal static object NewInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        internal static void ApplyDefaults(object target) => Fill(target, 0, new HashSet<Type> { target.GetType() });

        private static void Fill(object target, int depth, HashSet<Type> making)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                var value = f.GetValue(target);
                if (value == null)
                {
                    value = NewDefault(f.FieldType, depth, making);
                    if (value != null) f.SetValue(target, value);
                }
                else if (depth < MaxDepth) FillValue(value, f.FieldType, depth, making);
            }
        }

        // Goes into a serializable class value, or into the elements of an array or list of them
        // (a null element becomes an instance, as the serializer never leaves one null).
        private static void FillValue(object value, Type declared, int depth, HashSet<Type> making)
        {
            if (value is IList list && (declared.IsArray || IsList(declared)))
            {
                var element = declared.IsArray ? declared.GetElementType() : declared.GetGenericArguments()[0];
                if (!IsSerializableClass(element)) return;
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i] == null) list[i] = NewDefault(element, depth, making);
                    else FillValue(list[i], element, depth, making);
                }
                return;
            }
            var t = value.GetType();
            if (!IsSerializableClass(t) || !making.Add(t)) return;
            Fill(value, depth + 1, making);
            making.Remove(t);
        }

        private static object NewDefault(Type t, int depth, HashSet<Type> making)
        {
            if (t.IsArray && t.GetArrayRank() == 1) return Array.CreateInstance(t.GetElementType(), 0);
            if (IsList(t)) return Activator.CreateInstance(t);
            if (typeof(UnityEventBase).IsAssignableFrom(t) && !t.IsAbstract) return Activator.CreateInstance(t, true);
            if (depth < MaxDepth && IsSerializableClass(t) && making.Add(t))
            {
                var instance = NewInstance(t);
                Fill(instance, depth + 1, making);
                making.Remove(t);
                return instance;
            }
            return null;
        }

        // Gives every still-null engine reference of a game component a blank object under it:
        // a GameObject named after the field, holding the component the field wants.
        internal static void ApplyPlaceholders(Component owner)
        {
            if (owner.placeheld || owner.GetType().Assembly == standIn || owner.destroyed) return;
            owner.placeheld = true;
            foreach (var f in SerializedFields(owner.GetType()))
            {
                if (f.GetValue(owner) != null) continue;
                var t = f.FieldType;
                if (t == typeof(GameObject))
                {
                    f.SetValue(owner, NewPlaceholder(owner, f.Name));
                    continue;
                }
                if (!typeof(Component).IsAssignableFrom(t) || t.Assembly != standIn) continue;
                var concrete = Concrete(t);
                if (concrete == null) continue;
                var go = NewPlaceholder(owner, f.Name);
                f.SetValue(owner, typeof(Transform).IsAssignableFrom(concrete) ? go.transform : go.AddComponent(concrete));
            }
        }

        private static GameObject NewPlaceholder(Component owner, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(owner.transform, false);
            return go;
        }

        // The type itself if it can be added, else a concrete stand-in subclass (TMP_Text -> its UGUI text...).
        private static Type Concrete(Type t) => concreteCache.GetOrAdd(t, type =>
        {
            if (type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
            if (!type.IsAbstract) return type;
            return standIn.GetTypes()
                .Where(c => c.IsPublic && !c.IsAbstract && type.IsAssignableFrom(c))
                .OrderBy(c => Depth(c)).ThenBy(c => c.FullName, StringComparer.Ordinal)
                .FirstOrDefault();
        });

        private static int Depth(Type t)
        {
            int d = 0;
            for (; t != null; t = t.BaseType) d++;
            return d;
        }
    }
}
