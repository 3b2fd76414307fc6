// Stand-in for TextMesh Pro: texts with link tags, input field, dropdown; characters sit on a plain
// fixed grid inside the text's rectangle.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4 }

    public struct TMP_LinkInfo
    {
        public string linkId;
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;
        public string GetLinkID() => linkId;
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
        public int linkCount => linkInfo.Length;
    }

    public class TMP_Text : Graphic
    {
        private string _text = "";
        public float fontSize = 36f;
        public FontStyles fontStyle = FontStyles.Normal;
        public bool overrideColorTags;
        public TMP_TextInfo textInfo { get; private set; } = new TMP_TextInfo();
        /// <summary>The text without its tags.</summary>
        public string parsedText { get; private set; } = "";

        public string text
        {
            get => _text;
            set
            {
                _text = value ?? "";
                Parse();
            }
        }

        private void Parse()
        {
            var plain = new StringBuilder();
            var links = new List<TMP_LinkInfo>();
            int linkStart = -1;
            string linkId = null;
            foreach (Match m in Regex.Matches(_text, "<[^>]*>|[^<]+|<"))
            {
                var tag = Regex.Match(m.Value, "^<link=\"?([^\">]*)\"?>$");
                if (tag.Success)
                {
                    linkId = tag.Groups[1].Value;
                    linkStart = plain.Length;
                }
                else if (m.Value == "</link>" && linkId != null)
                {
                    links.Add(new TMP_LinkInfo { linkId = linkId, linkTextfirstCharacterIndex = linkStart, linkTextLength = plain.Length - linkStart });
                    linkId = null;
                }
                else if (!(m.Value.StartsWith("<") && m.Value.EndsWith(">") && m.Value.Length > 1))
                    plain.Append(m.Value);
            }
            parsedText = plain.ToString();
            textInfo = new TMP_TextInfo { linkInfo = links.ToArray() };
        }

        public float CharWidth => fontSize * 0.5f;
        public float LineHeight => fontSize * 1.2f;

        /// <summary>Screen rectangle of a character of the parsed text on the fixed grid.</summary>
        public Rect CharacterScreenRect(int index)
        {
            var rt = (RectTransform)transform;
            var screen = rt.ScreenRect();
            var local = rt.rect;
            float scale = local.width > 0 ? screen.width / local.width : 1;
            int cols = Math.Max(1, (int)(local.width / CharWidth));
            int col = 0, row = 0;
            for (int i = 0; i < index && i < parsedText.Length; i++)
            {
                if (parsedText[i] == '\n' || ++col >= cols)
                {
                    col = 0;
                    row++;
                }
            }
            return new Rect(screen.x + col * CharWidth * scale, screen.yMax - (row + 1) * LineHeight * scale,
                CharWidth * scale, LineHeight * scale);
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public static class TMP_TextUtilities
    {
        /// <summary>The index of the link whose characters hold the position, or -1.</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            // The camera is ignored in this stub, while TextMesh Pro uses it to project character
            // positions when the text is not on an overlay canvas.
            var links = text.textInfo.linkInfo;
            for (int l = 0; l < links.Length; l++)
                for (int i = 0; i < links[l].linkTextLength; i++)
                    if (text.CharacterScreenRect(links[l].linkTextfirstCharacterIndex + i).Contains(position))
                        return l;
            return -1;
        }
    }

    public class TMP_InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public class SelectionEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent();
        public SelectionEvent onSelect = new SelectionEvent();
        public string text = "";
        public int caretPosition;

        /// <summary>
        /// Empty in this stub, while in TextMesh Pro it gives the field keyboard focus for editing.
        /// </summary>
        public void ActivateInputField() { }
        public override void Select() => onSelect.Invoke(text);
    }

    public class TMP_Dropdown : Selectable
    {
        /// <summary>
        /// A plain field here, so assigning it fires no event and changes no caption, unlike
        /// TextMesh Pro's value property, which refreshes the dropdown and invokes onValueChanged.
        /// </summary>
        public int value;
    }
}
