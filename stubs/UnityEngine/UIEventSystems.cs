// Stand-in for Unity's event system (UnityEngine.EventSystems): the pointer interfaces and event data, and the
// EventSystem with its mouse input module (raycasts the mouse against the UI, calls the pointer handlers).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class EventSystem : Behaviour
    {
        private List<GameObject> hovered = new List<GameObject>();
        private GameObject pressed;
        private readonly List<RaycastResult> hits = new List<RaycastResult>();

        // Each frame: the topmost UI object under the mouse (over every shown GraphicRaycaster) gets
        // enter/exit with its parents; the left button going down calls the first down handler up from
        // it, going up on the same object calls its click handler.
        private void Update()
        {
            var data = new PointerEventData(this) { position = Input.mousePosition };
            hits.Clear();
            foreach (var raycaster in FindObjectsOfType<GraphicRaycaster>())
                if (raycaster.isActiveAndEnabled) raycaster.Raycast(data, hits);
            var top = hits.Select(h => h.gameObject).OrderByDescending(g => g.transform, DrawOrder.Comparer).FirstOrDefault();

            var now = new List<GameObject>();
            for (var t = top?.transform; t != null; t = t.parent) now.Add(t.gameObject);
            foreach (var go in hovered.Where(g => g != null && !now.Contains(g)))
                Execute<IPointerExitHandler>(go, h => h.OnPointerExit(data));
            foreach (var go in now.Where(g => !hovered.Contains(g)))
                Execute<IPointerEnterHandler>(go, h => h.OnPointerEnter(data));
            hovered = now;

            if (Input.GetMouseButtonDown(0))
            {
                pressed = Handler<IPointerDownHandler>(top);
                if (pressed != null) Execute<IPointerDownHandler>(pressed, h => h.OnPointerDown(data));
                else pressed = Handler<IPointerClickHandler>(top);
            }
            if (Input.GetMouseButtonUp(0))
            {
                var press = pressed;
                pressed = null;
                if (press != null && press == Handler<IPointerClickHandler>(top))
                    Execute<IPointerClickHandler>(press, h => h.OnPointerClick(data));
            }
        }

        private static bool Takes<T>(Component c) => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled);

        private static GameObject Handler<T>(GameObject go)
        {
            for (var t = go?.transform; t != null; t = t.parent)
                if (t.gameObject.GetComponents<Component>().Any(Takes<T>)) return t.gameObject;
            return null;
        }

        private static void Execute<T>(GameObject go, Action<T> call)
        {
            foreach (var c in go.GetComponents<Component>())
                if (Takes<T>(c)) call((T)(object)c);
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    // Drawing order of UI objects: a child after its parent, a later sibling after an earlier one.
    internal sealed class DrawOrder : IComparer<Transform>
    {
        internal static readonly DrawOrder Comparer = new DrawOrder();

        public int Compare(Transform a, Transform b)
        {
            List<int> pa = Path(a), pb = Path(b);
            for (int i = 0; i < Math.Min(pa.Count, pb.Count); i++)
                if (pa[i] != pb[i]) return pa[i].CompareTo(pb[i]);
            return pa.Count.CompareTo(pb.Count);
        }

        private static List<int> Path(Transform t)
        {
            var path = new List<int>();
            for (; t != null; t = t.parent) path.Insert(0, t.GetSiblingIndex());
            return path;
        }
    }
}
