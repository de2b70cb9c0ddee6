// Stand-in for the TEXDraw component (a UI graphic that typesets TeX-like formula text). Nothing is
// typeset or drawn: the component keeps its formula text and font size.
using UnityEngine.UI;

public class TEXDraw : MaskableGraphic
{
    /// <summary>The formula, in the TeX-like syntax the component typesets.</summary>
    public string text { get; set; } = "";

    public float size { get; set; } = 50f;
}
