// Stand-in for TextMesh Pro (TMPro): a text graphic that holds its text and colour; nothing is drawn.
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_Text : UnityEngine.UI.Graphic
    {
        [SerializeField] string m_text = "";

        public string text { get => m_text; set => m_text = value ?? ""; }

        public void SetText(string sourceText) => text = sourceText;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
