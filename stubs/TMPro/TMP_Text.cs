// Stand-in for the TextMeshPro text components (namespace TMPro): TMP_Text, TextMeshProUGUI and the
// font asset. Nothing is typeset; a text keeps its string, font, size, alignment, direction and
// colour, and havePropertiesChanged tells whether any of them changed in the current frame (the
// real component clears it when it rebuilds the text at the end of the frame).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject { }

    public enum TextAlignmentOptions { TopLeft, Left, Center, Right, MidlineRight }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string shown = "";
        [SerializeField] private TMP_FontAsset fontAsset;
        [SerializeField] private float size = 36f;
        [SerializeField] private TextAlignmentOptions align = TextAlignmentOptions.TopLeft;
        [SerializeField] private bool rightToLeft;
        [System.NonSerialized] private int changedFrame = -1;

        public string text
        {
            get => shown;
            set => Change(ref shown, value ?? "");
        }

        public TMP_FontAsset font
        {
            get => fontAsset;
            set => Change(ref fontAsset, value);
        }

        public float fontSize
        {
            get => size;
            set => Change(ref size, value);
        }

        public TextAlignmentOptions alignment
        {
            get => align;
            set => Change(ref align, value);
        }

        public bool isRightToLeftText
        {
            get => rightToLeft;
            set => Change(ref rightToLeft, value);
        }

        public bool havePropertiesChanged
        {
            get => changedFrame == Time.frameCount;
            set => changedFrame = value ? Time.frameCount : -1;
        }

        public override void SetVerticesDirty() => havePropertiesChanged = true;

        private void Change<T>(ref T field, T value)
        {
            if (Equals(field, value)) return;
            field = value;
            SetVerticesDirty();
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
