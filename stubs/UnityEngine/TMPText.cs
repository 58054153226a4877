// Stand-in for TextMesh Pro's text components (TMPro): plain state; a shown text is printed.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Serializable]
    public struct VertexGradient
    {
        public Color topLeft;
        public Color topRight;
        public Color bottomLeft;
        public Color bottomRight;

        public VertexGradient(Color color) { topLeft = topRight = bottomLeft = bottomRight = color; }

        public VertexGradient(Color color0, Color color1, Color color2, Color color3)
        {
            topLeft = color0;
            topRight = color1;
            bottomLeft = color2;
            bottomRight = color3;
        }
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text = "";
        [SerializeField] private VertexGradient m_fontColorGradient = new VertexGradient(Color.white);
        [SerializeField] private bool m_enableVertexGradient;
        [SerializeField] private float m_fontSize = 36f;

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
        public bool enableVertexGradient { get => m_enableVertexGradient; set => m_enableVertexGradient = value; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }

        // No font metrics: half the font size per character.
        public float preferredWidth => m_text.Length * m_fontSize * 0.5f;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
