// Stand-in for the TEXDraw component (a UI graphic that typesets TeX-like formula text). Nothing is
// typeset or drawn: the component keeps its formula text and font size, and marks itself for
// rebuilding as a UI graphic does when either changes.
using UnityEngine;
using UnityEngine.UI;

public class TEXDraw : MaskableGraphic
{
    [SerializeField] private string m_Text = "";
    [SerializeField] private float m_Size = 50f;

    /// <summary>The formula, in the TeX-like syntax the component typesets.</summary>
    public string text
    {
        get => m_Text;
        set
        {
            m_Text = value ?? "";
            SetAllDirty();
        }
    }

    public float size
    {
        get => m_Size;
        set
        {
            m_Size = value;
            SetAllDirty();
        }
    }
}
