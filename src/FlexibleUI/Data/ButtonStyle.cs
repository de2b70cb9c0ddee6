/*
 * Serializable button style. StyleButton reads each id directly as an index into UITheme.Colors
 * for the normal, hover and active background, border and icon.
 */
namespace FlexibleUI.Data
{
    [System.Serializable]
    public class ButtonStyle
    {
        public bool foldout;
        public string name;
        public int backgroundColorId;
        public int borderColorId;
        public int iconColorId;
        public int hoverBackgroundColorId;
        public int hoverBorderColorId;
        public int hoverIconColorId;
        public int activeBackgroundColorId;
        public int activeBorderColorId;
        public int activeIconColorId;
    }
}
