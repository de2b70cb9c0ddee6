// Stand-in for the highlighting library (HighlightingSystem): the Highlighter component outlines
// its object in a color. Nothing is drawn: it keeps whether the object is highlighted and in which
// color.
using UnityEngine;

namespace HighlightingSystem
{
    public class Highlighter : MonoBehaviour
    {
        /// <summary>Whether the object is highlighted.</summary>
        public bool highlighted { get; private set; }

        /// <summary>The color of the highlight last turned on.</summary>
        public Color color { get; private set; }

        /// <summary>Highlights the object in this color.</summary>
        public void On(Color highlightColor)
        {
            highlighted = true;
            color = highlightColor;
        }
    }
}
