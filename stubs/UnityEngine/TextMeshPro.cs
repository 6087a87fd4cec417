// Stand-in for TextMeshPro (Unity's text package): the text, its style and one set of four vertex colours a
// character, which the scripts change to fade single letters. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft, TopRight }
    public enum FontStyles { Normal, Italic }
    public enum TMP_VertexDataUpdateFlags { Colors32 }

    public struct TMP_CharacterInfo
    {
        public bool isVisible;
        public int materialReferenceIndex, vertexIndex;
    }

    public struct TMP_MeshInfo
    {
        public Color32[] colors32;
    }

    public class TMP_TextInfo
    {
        public TMP_CharacterInfo[] characterInfo;
        public TMP_MeshInfo[] meshInfo;
    }

    public class TMP_Text : Behaviour
    {
        string text_field = "";
        public Color color = new Color(1, 1, 1, 1);
        public TextAlignmentOptions alignment;
        public FontStyles fontStyle;
        public TMP_TextInfo textInfo { get; private set; }

        public TMP_Text() => ForceMeshUpdate();

        public string text
        {
            get => text_field;
            set
            {
                text_field = value;
                ForceMeshUpdate();
            }
        }
        public void SetText(string text) => this.text = text;

        // one character info a character and four white vertices a character
        public void ForceMeshUpdate() => textInfo = new TMP_TextInfo
        {
            characterInfo = text_field.Select((c, i) => new TMP_CharacterInfo { isVisible = !char.IsWhiteSpace(c), vertexIndex = 4 * i }).ToArray(),
            meshInfo = new[] { new TMP_MeshInfo { colors32 = Enumerable.Repeat(new Color32(255, 255, 255, 255), 4 * text_field.Length).ToArray() } }
        };

        // the vertex colours are kept in textInfo and shown by ToString()
        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags) { }

        // a copy gets a text mesh of its own
        internal override void remap(Dictionary<object, object> copies)
        {
            base.remap(copies);
            ForceMeshUpdate();
        }

        // the alpha of each visible letter's first vertex, - for white space
        public override string ToString() =>
            $"TMP_Text \"{text_field}\" alpha {color.a:F2} {fontStyle} {alignment} letters " +
            string.Join(",", textInfo.characterInfo.Select(c => c.isVisible ? textInfo.meshInfo[0].colors32[c.vertexIndex].a.ToString() : "-"));
    }
}
