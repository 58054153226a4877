// Stand-in for Unity UI's layout and canvas parts (UnityEngine.UI, plus UnityEngine.CanvasGroup): a vertical layout
// group that places its children, the graphic raycaster; the rest stored values only.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : Behaviour
    {
        // Unity lays out before drawing; here every shown group is laid out at the start of each frame.
        static LayoutGroup()
        {
            PlayerLoop.frameStarted += _ =>
            {
                foreach (var group in FindObjectsOfType<LayoutGroup>())
                    if (group.isActiveAndEnabled) group.Arrange();
            };
        }

        internal virtual void Arrange() { }

        // The children it places: active, not ignoring layout.
        internal List<RectTransform> Children() => transform.children
            .Where(c => c.gameObject.activeSelf && !(c.GetComponent<LayoutElement>() is LayoutElement e && e.ignoreLayout))
            .Cast<RectTransform>().ToList();
    }

    public class LayoutElement : Behaviour
    {
        [SerializeField] private bool m_IgnoreLayout;

        public bool ignoreLayout { get => m_IgnoreLayout; set => m_IgnoreLayout = value; }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] private float m_Spacing;

        public float spacing { get => m_Spacing; set => m_Spacing = value; }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    // Children from the top down, each the full width and an equal share of the height (child size
    // controlled and expanded, upper left, no padding).
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override void Arrange()
        {
            var children = Children();
            if (children.Count == 0) return;
            var r = ((RectTransform)transform).rect;
            float h = (r.height - spacing * (children.Count - 1)) / children.Count;
            for (int i = 0; i < children.Count; i++)
            {
                var c = children[i];
                c.sizeDelta = new Vector2(r.width, h);
                float top = r.yMax - i * (h + spacing);
                c.localPosition = new Vector3(r.xMin + c.pivot.x * r.width, top - h + c.pivot.y * h, c.localPosition.z);
            }
        }
    }

    // The shown graphics below it that take raycasts and hold the point, topmost first.
    public class GraphicRaycaster : Behaviour
    {
        public virtual void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            resultAppendList.AddRange(GetComponentsInChildren<Graphic>()
                .Where(g => g.isActiveAndEnabled && g.raycastTarget
                    && RectTransformUtility.RectangleContainsScreenPoint((RectTransform)g.transform, eventData.position))
                .Select(g => g.transform).OrderByDescending(t => t, DrawOrder.Comparer)
                .Select(t => new RaycastResult { gameObject = t.gameObject }));
        }
    }
}

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
    }
}

// Namespaces the scripts name in a using directive without taking anything from them.
namespace UnityEngine.UI.Extensions
{
    public static class UIExtensionsNamespace { }
}

namespace UnityEngine.Rendering
{
    public static class RenderingNamespace { }
}
