/*
 * Serializable text style made of a font asset, a size and a color id. Setting FontSource casts
 * the value to TMP_FontAsset and stores it in font, so a non-font object throws and null clears
 * the font.
 */
using TMPro;

namespace FlexibleUI.Data
{
    [System.Serializable]
    public class TextStyle
    {
        public bool foldout;
        public string name;
        private object _fontSource;
        public TMP_FontAsset font;
        public float size;
        public int colorId;

        public object FontSource
        {
            get => _fontSource;
            set
            {
                _fontSource = value;
                font = (TMP_FontAsset) _fontSource;
            }
        }
    }
}
