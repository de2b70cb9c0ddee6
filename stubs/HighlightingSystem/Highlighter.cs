// Stand-in for the highlighting library (HighlightingSystem): the Highlighter component outlines
// its object in a color. Nothing is drawn here.
using UnityEngine;

namespace HighlightingSystem
{
    public class Highlighter : MonoBehaviour
    {
        /// <summary>Highlights the object in this color (nothing is drawn).</summary>
        public void On(Color highlightColor) { }
    }
}
