/*
 * Serializable data for a text button: a name, color ids for the normal, hover and active
 * background and text, and a text style id.
 */
using TMPro;

namespace FlexibleUI.Data
{
    [System.Serializable]
    public class TextButtonStyle
    {
        public bool foldout;
        public string name;
        public int backgroundColorId;
        public int colorId;
        public int hoverBackgroundColorId;
        public int hoverColorId;
        public int activeBackgroundColorId;
        public int activeColorId;
        public int textStyleId;
    }
}
