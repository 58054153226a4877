// Stand-in for TextMesh Pro's text components (TMPro): plain state; a shown text is printed.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Serializable]
    public struct VertexGradient
    {
        public VertexGradient(Color color) { }

        public VertexGradient(Color color0, Color color1, Color color2, Color color3) { }
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text = "";
        [SerializeField] private VertexGradient m_fontColorGradient = new VertexGradient(Color.white);
        private const float fontSize = 36f;

        // Setting a new, non-empty text on a shown object prints it (the renderer stand-in).
        public virtual string text
        {
            get => m_text;
            set
            {
                var before = m_text;
                m_text = value ?? "";
                ShowText(before, m_text);
            }
        }

        public VertexGradient colorGradient { get => m_fontColorGradient; set => m_fontColorGradient = value; }

        // No font metrics: half the font size per character.
        public float preferredWidth => m_text.Length * fontSize * 0.5f;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
