// Stand-in for Unity's Transform, RectTransform, RectTransformUtility and Space (positions are plain translations).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public void Rotate(Vector3 eulers) => localEulerAngles += eulers;

        /// <summary>
        /// relativeTo is ignored, and both overloads just add to the local Euler angles; Unity
        /// rotates about local axes by default and about world axes for Space.World.
        /// </summary>
        public void Rotate(Vector3 eulers, Space relativeTo) => localEulerAngles += eulers;

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.parentTransform != null) t = t.parentTransform;
                return t;
            }
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this) throw new ArgumentException("A transform cannot be its own parent");
            for (var t = p; t != null; t = t.parentTransform)
                if (t == this) throw new ArgumentException("A transform cannot be parented under its own child");
            if (p == parentTransform) return;
            var world = position;
            bool wasActive = gameObject.activeInHierarchy;
            var oldRoot = root.gameObject;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = p;
            if (p != null) p.children.Add(this);
            else gameObject.sceneData = oldRoot.sceneData;
            if (worldPositionStays) position = world;
            Life.OnParentChanged(gameObject, wasActive);
        }

        // Links a child without activation messages (used while a clone is being built).
        internal void AttachTo(Transform p)
        {
            parentTransform = p;
            p.children.Add(this);
        }

        public Transform GetChild(int index) => children[index];

        public int GetSiblingIndex() => parentTransform == null ? Life.RootIndex(gameObject) : parentTransform.children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            // A root transform keeps its order in this stub, unlike Unity, which reorders the root
            // objects of the scene.
            if (parentTransform == null) return;
            var list = parentTransform.children;
            list.Remove(this);
            list.Insert(Math.Clamp(index, 0, list.Count), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        // Finds a child by name; a path "a/b" goes down several levels.
        public Transform Find(string n)
        {
            Transform cur = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var c in cur.children)
                    if (c.name == part) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        public Vector3 InverseTransformPoint(Vector3 p) => p - position;

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// The size comes from sizeDelta and the pivot alone; in Unity, anchors set apart also add
        /// part of the parent's size.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        // Bottom-left, top-left, top-right, bottom-right.
        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect;
            var p = position;
            corners[0] = new Vector3(p.x + r.xMin, p.y + r.yMin, p.z);
            corners[1] = new Vector3(p.x + r.xMin, p.y + r.yMax, p.z);
            corners[2] = new Vector3(p.x + r.xMax, p.y + r.yMax, p.z);
            corners[3] = new Vector3(p.x + r.xMax, p.y + r.yMin, p.z);
        }
    }

    public static class RectTransformUtility
    {
        // Screen and world coordinates are the same plane here (an overlay canvas).
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            var r = rect.rect;
            var p = rect.position;
            return screenPoint.x >= p.x + r.xMin && screenPoint.x <= p.x + r.xMax
                && screenPoint.y >= p.y + r.yMin && screenPoint.y <= p.y + r.yMax;
        }
    }
}
