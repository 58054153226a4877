// Stand-in for Unity's Instantiate: copies a GameObject tree with its components' serialized fields, references into the tree pointing at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return CloneAsset(original);

            // A prefab filled outside a builder gets its placeholders now, so clones share their layout.
            if (SceneManagement.SceneManager.building == null)
                foreach (var c in source.GetComponentsInChildren<Component>(true)) Serialization.ApplyPlaceholders(c);

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var created = new List<Component>();
            var root = CloneTree(source, map, created);
            root.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, pair.Value, map);

            if (parent != null)
            {
                root.transform.SetParent(parent, false);
            }
            else root.transform.localPosition = source.transform.position;

            if (SceneManagement.SceneManager.building == null) Life.WakeAll(created);
            return original is GameObject ? root : map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<Component> created)
        {
            var go = new GameObject(source.name);
            go.SetActiveSilently(source.activeSelf);
            map[source] = go;
            map[source.transform] = go.transform;
            var st = (RectTransform)source.transform;
            var dt = (RectTransform)go.transform;
            dt.localPosition = st.localPosition;
            dt.localScale = st.localScale;
            dt.localEulerAngles = st.localEulerAngles;
            dt.sizeDelta = st.sizeDelta;
            dt.pivot = st.pivot;
            dt.anchorMin = st.anchorMin;
            dt.anchorMax = st.anchorMax;
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)copy).SetEnabledSilently(b.enabled);
                copy.placeheld = c.placeheld;
                go.Attach(copy);
                Life.RegisterClone(copy);
                created.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CloneTree(child.gameObject, map, created);
                childCopy.transform.AttachTo(go.transform);
            }
            return go;
        }

        private static Object CloneAsset(Object original)
        {
            var copy = (Object)Serialization.NewInstance(original.GetType());
            CopyFields(original, copy, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance));
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject so) Life.RegisterAsset(so);
            return copy;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in Serialization.CloneFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
            if (to is Component c) c.AfterClone((Component)from);
        }

        // Engine objects inside the copied tree map to their copy; arrays, lists and serializable
        // classes are copied (each clone owns its own, as with Unity's serializer); the rest is shared.
        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                // A null field stays null in the copy, whereas Unity's serializer gives the clone
                // a new default instance for a null field of a plain serializable class.
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array a when a.Rank == 1:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    return arr;
                case IList list when Serialization.IsList(value.GetType()):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(CopyValue(item, map, depth));
                    return newList;
                case UnityEventBase e:
                    return e.Copy(o => map.TryGetValue(o, out var to) ? to : o);
            }
            var t = value.GetType();
            // Nested serializable classes are copied only while depth is under 7, and deeper
            // values keep the original's reference; Unity's serializer goes ten levels deep.
            if (depth < 7 && Serialization.IsSerializableClass(t))
            {
                var copy = Serialization.NewInstance(t);
                foreach (var f in Serialization.SerializedFields(t))
                    f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
                return copy;
            }
            return value;
        }
    }
}
