// Stand-in for the engine's UI layout and scrolling components (UnityEngine.UI): the layout element,
// the content size fitter, the horizontal and vertical layout groups, the layout rebuilder and the
// scroll rect. They keep the settings the scripts give them. Nothing is laid out: sizes and
// positions stay as the scene and the scripts set them (no script reads a computed size).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>The sizes an object asks of the layout group it is in.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout;
        public float preferredWidth = -1f;
        public float preferredHeight = -1f;
    }

    /// <summary>Sizes its object to its content.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }

        public FitMode horizontalFit = FitMode.Unconstrained;
        public FitMode verticalFit = FitMode.Unconstrained;
    }

    /// <summary>Lines up the children in a row or a column.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class HorizontalOrVerticalLayoutGroup : UIBehaviour
    {
        public float spacing;
        public bool childForceExpandWidth = true;
        public bool childForceExpandHeight = true;
        public bool childControlWidth = true;
        public bool childControlHeight = true;
        public bool childScaleWidth;
        public bool childScaleHeight;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public static class LayoutRebuilder
    {
        /// <summary>Lays out the object at once; with no layout pass here, there is nothing to do.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }

    /// <summary>A scrolled view; the scripts put their items under its content.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
    }
}
