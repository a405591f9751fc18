// Stand-in for TextMeshPro (TMPro.TMP_Text, TextMeshProUGUI, TMP_FontAsset): the string shown, no glyphs.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : Object
    {
        public TMP_FontAsset() { }
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_fontMaterial;
        [SerializeField] protected float m_fontSize = 36f;

        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }

        public float alpha
        {
            get { return color.a; }
            set { Color c = color; c.a = value; color = c; }
        }

        public TMP_FontAsset font { get { return m_fontAsset; } set { m_fontAsset = value; } }
        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }

        public virtual Material fontMaterial { get { return m_fontMaterial; } set { m_fontMaterial = value; } }

        // Height of the laid-out text: lines (explicit breaks, plus wrapping at the rect's width with
        // characters half the font size wide) times 1.2 font sizes.
        public float renderedHeight
        {
            get
            {
                if (string.IsNullOrEmpty(m_text)) return 0f;
                RectTransform rt = rectTransform;
                float width = rt != null ? rt.rect.width : 0f;
                int perLine = width > 0f ? Mathf.Max(1, Mathf.FloorToInt(width / (m_fontSize * 0.5f))) : int.MaxValue;
                int lines = 0;
                foreach (string line in m_text.Split('\n'))
                    lines += perLine == int.MaxValue ? 1 : Mathf.Max(1, Mathf.CeilToInt((float)line.Length / perLine));
                return lines * m_fontSize * 1.2f;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
