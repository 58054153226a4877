// Stand-in for Unity UI's graphics (UnityEngine.UI): Graphic, Image, RawImage, Text; plain state, no drawing.
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    // State sits in [SerializeField] fields, as in Unity, so that Instantiate copies it.
    public abstract class Graphic : Behaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }

        private static readonly Regex richTextTag = new Regex(@"<(/?[a-zA-Z][a-zA-Z0-9\-]*(=[^<>]*)?|#[0-9a-fA-F]{3,8})>");

        // The renderer stand-in: a text set on a shown object is printed once per change.
        internal void ShowText(string before, string after)
        {
            if (string.IsNullOrEmpty(after) || after == before) return;
            var go = gameObject;
            if (go == null || !go.activeInHierarchy) return;
            // Unity renders text. This stub only prints a changed text on an active object, with
            // rich-text tags removed and line breaks as " / ".
            var line = richTextTag.Replace(after, "").Replace("\r\n", " / ").Replace("\n", " / ").Replace("\r", " / ");
            if (line.Trim().Length == 0) return;
            ScreenText.Show(line);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] private bool m_Maskable = true;

        public bool maskable { get => m_Maskable; set => m_Maskable = value; }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : MaskableGraphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";

        public string text
        {
            get => m_Text;
            set
            {
                var before = m_Text;
                m_Text = value ?? "";
                ShowText(before, m_Text);
            }
        }
    }
}
