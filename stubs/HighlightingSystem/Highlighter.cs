// Stand-in for the highlighting library (HighlightingSystem): the Highlighter component outlines
// its object in a color. Nothing is drawn: it keeps whether the object is highlighted and in which color.
using UnityEngine;

namespace HighlightingSystem
{
    public class Highlighter : MonoBehaviour
    {
        internal bool highlighted;
        internal Color color;

        /// <summary>Highlights the object in this color.</summary>
        public void On(Color highlightColor)
        {
            highlighted = true;
            color = highlightColor;
        }
    }
}
