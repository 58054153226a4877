// Stand-in for Unity UI's layout and canvas parts (UnityEngine.UI, plus UnityEngine.CanvasGroup): stored values only.
namespace UnityEngine.UI
{
    public abstract class LayoutGroup : Behaviour { }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] private float m_Spacing;

        public float spacing { get => m_Spacing; set => m_Spacing = value; }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    // Finds nothing: there is no drawn layout to hit.
    public class GraphicRaycaster : Behaviour
    {
        public virtual void Raycast(EventSystems.PointerEventData eventData, System.Collections.Generic.List<EventSystems.RaycastResult> resultAppendList) { }
    }
}

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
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
