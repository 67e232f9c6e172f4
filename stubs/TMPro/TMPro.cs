// Stand-in for TextMesh Pro (TMPro): text components that keep their text and colour, and an input field that keeps
// its text (copied to its textComponent when set). Nothing is rendered: no fonts, rich text, layout, caret or typing.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text = "";
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        public TMP_Text textComponent;
        private string content = "";

        public string text
        {
            get { return content; }
            set
            {
                content = value ?? "";
                if (textComponent != null)
                {
                    textComponent.text = content;
                }
            }
        }
    }
}
