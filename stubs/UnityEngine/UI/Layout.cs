// Stand-in for the engine's UI layout (UnityEngine.UI): LayoutElement, the horizontal,
// vertical and grid layout groups, ContentSizeFitter, AspectRatioFitter, LayoutUtility,
// LayoutRebuilder and ScrollRect, plus RectOffset (namespace UnityEngine). Layout is plain but
// real: preferred sizes come from the elements (LayoutElement, texts, images) and the groups,
// and a rebuild (at once with ForceRebuildLayoutImmediate, else at the end of the frame in
// which something was marked dirty) sizes and places the children in their parent's rectangle.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        [SerializeField] private int m_Left;
        [SerializeField] private int m_Right;
        [SerializeField] private int m_Top;
        [SerializeField] private int m_Bottom;

        public RectOffset() { }

        public RectOffset(int left, int right, int top, int bottom)
        {
            m_Left = left;
            m_Right = right;
            m_Top = top;
            m_Bottom = bottom;
        }

        public int left { get => m_Left; set => m_Left = value; }
        public int right { get => m_Right; set => m_Right = value; }
        public int top { get => m_Top; set => m_Top = value; }
        public int bottom { get => m_Bottom; set => m_Bottom = value; }
        public int horizontal => m_Left + m_Right;
        public int vertical => m_Top + m_Bottom;

        public Rect Add(Rect rect) => new Rect(rect.x - m_Left, rect.y - m_Top, rect.width + horizontal, rect.height + vertical);
        public Rect Remove(Rect rect) => new Rect(rect.x + m_Left, rect.y + m_Top, rect.width - horizontal, rect.height - vertical);
        public override string ToString() => $"RectOffset (l:{m_Left} r:{m_Right} t:{m_Top} b:{m_Bottom})";
    }
}

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }

    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutGroup : ILayoutController { }
    public interface ILayoutSelfController : ILayoutController { }
    public interface ILayoutIgnorer { bool ignoreLayout { get; } }

    /// <summary>Sizes an element by hand: min, preferred and flexible sizes, or out of layout.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
    {
        [SerializeField] private bool m_IgnoreLayout;
        [SerializeField] private float m_MinWidth = -1;
        [SerializeField] private float m_MinHeight = -1;
        [SerializeField] private float m_PreferredWidth = -1;
        [SerializeField] private float m_PreferredHeight = -1;
        [SerializeField] private float m_FlexibleWidth = -1;
        [SerializeField] private float m_FlexibleHeight = -1;
        [SerializeField] private int m_LayoutPriority = 1;

        public virtual bool ignoreLayout { get => m_IgnoreLayout; set { m_IgnoreLayout = value; SetDirty(); } }
        public virtual float minWidth { get => m_MinWidth; set { m_MinWidth = value; SetDirty(); } }
        public virtual float minHeight { get => m_MinHeight; set { m_MinHeight = value; SetDirty(); } }
        public virtual float preferredWidth { get => m_PreferredWidth; set { m_PreferredWidth = value; SetDirty(); } }
        public virtual float preferredHeight { get => m_PreferredHeight; set { m_PreferredHeight = value; SetDirty(); } }
        public virtual float flexibleWidth { get => m_FlexibleWidth; set { m_FlexibleWidth = value; SetDirty(); } }
        public virtual float flexibleHeight { get => m_FlexibleHeight; set { m_FlexibleHeight = value; SetDirty(); } }
        public virtual int layoutPriority { get => m_LayoutPriority; set { m_LayoutPriority = value; SetDirty(); } }

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        protected override void OnDisable()
        {
            SetDirty();
            base.OnDisable();
        }

        protected void SetDirty()
        {
            if (isActiveAndEnabled) LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
        }
    }

    /// <summary>The layout values of an object, from the elements on it (highest priority wins).</summary>
    public static class LayoutUtility
    {
        public static float GetMinSize(RectTransform rect, int axis) => axis == 0 ? GetMinWidth(rect) : GetMinHeight(rect);
        public static float GetPreferredSize(RectTransform rect, int axis) => axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect);
        public static float GetFlexibleSize(RectTransform rect, int axis) => axis == 0 ? GetFlexibleWidth(rect) : GetFlexibleHeight(rect);

        public static float GetMinWidth(RectTransform rect) => GetLayoutProperty(rect, e => e.minWidth, 0);
        public static float GetPreferredWidth(RectTransform rect) =>
            Mathf.Max(GetLayoutProperty(rect, e => e.minWidth, 0), GetLayoutProperty(rect, e => e.preferredWidth, 0));
        public static float GetFlexibleWidth(RectTransform rect) => GetLayoutProperty(rect, e => e.flexibleWidth, 0);
        public static float GetMinHeight(RectTransform rect) => GetLayoutProperty(rect, e => e.minHeight, 0);
        public static float GetPreferredHeight(RectTransform rect) =>
            Mathf.Max(GetLayoutProperty(rect, e => e.minHeight, 0), GetLayoutProperty(rect, e => e.preferredHeight, 0));
        public static float GetFlexibleHeight(RectTransform rect) => GetLayoutProperty(rect, e => e.flexibleHeight, 0);

        public static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue) =>
            GetLayoutProperty(rect, property, defaultValue, out _);

        public static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue,
            out ILayoutElement source)
        {
            source = null;
            if (rect == null) return 0f;
            var best = defaultValue;
            var bestPriority = int.MinValue;
            foreach (var c in rect.GetComponents<Component>())
            {
                if (!(c is ILayoutElement e)) continue;
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                var priority = e.layoutPriority;
                if (priority < bestPriority) continue;
                var v = property(e);
                if (v < 0) continue;
                if (priority > bestPriority)
                {
                    best = v;
                    bestPriority = priority;
                    source = e;
                }
                else if (v > best)
                {
                    best = v;
                    source = e;
                }
            }
            return best;
        }
    }

    /// <summary>Arranges the children of its rectangle.</summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        [NonSerialized] private Vector2 m_TotalMin, m_TotalPreferred, m_TotalFlexible;

        public RectOffset padding { get => m_Padding ?? (m_Padding = new RectOffset()); set { m_Padding = value; SetDirty(); } }
        public TextAnchor childAlignment { get => m_ChildAlignment; set { m_ChildAlignment = value; SetDirty(); } }

        protected RectTransform rectTransform => transform as RectTransform;

        /// <summary>The children that take part: active, with a rect, not ignoring layout.</summary>
        protected List<RectTransform> rectChildren
        {
            get
            {
                var list = new List<RectTransform>();
                foreach (Transform t in transform)
                {
                    if (!(t is RectTransform rt) || !t.gameObject.activeInHierarchy) continue;
                    var ignored = t.gameObject.GetComponents<Component>().Any(c =>
                        c is ILayoutIgnorer ig && ig.ignoreLayout && (!(c is Behaviour b) || b.isActiveAndEnabled));
                    if (!ignored) list.Add(rt);
                }
                return list;
            }
        }

        public virtual void CalculateLayoutInputHorizontal() => CalculateInput(0);
        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        protected virtual void CalculateInput(int axis) { }

        public virtual float minWidth { get { CalculateLayoutInputHorizontal(); return GetTotalMinSize(0); } }
        public virtual float preferredWidth { get { CalculateLayoutInputHorizontal(); return GetTotalPreferredSize(0); } }
        public virtual float flexibleWidth { get { CalculateLayoutInputHorizontal(); return GetTotalFlexibleSize(0); } }
        public virtual float minHeight { get { CalculateLayoutInputVertical(); return GetTotalMinSize(1); } }
        public virtual float preferredHeight { get { CalculateLayoutInputVertical(); return GetTotalPreferredSize(1); } }
        public virtual float flexibleHeight { get { CalculateLayoutInputVertical(); return GetTotalFlexibleSize(1); } }
        public virtual int layoutPriority => 0;

        protected float GetTotalMinSize(int axis) => m_TotalMin[axis];
        protected float GetTotalPreferredSize(int axis) => m_TotalPreferred[axis];
        protected float GetTotalFlexibleSize(int axis) => m_TotalFlexible[axis];

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            m_TotalMin[axis] = totalMin;
            m_TotalPreferred[axis] = totalPreferred;
            m_TotalFlexible[axis] = totalFlexible;
        }

        /// <summary>Where a block of the given size starts along an axis, by the child alignment.</summary>
        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            var required = requiredSpaceWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
            var available = rectTransform.rect.size[axis];
            var surplus = available - required;
            var alignment = GetAlignmentOnAxis(axis);
            return (axis == 0 ? padding.left : padding.top) + surplus * alignment;
        }

        protected float GetAlignmentOnAxis(int axis) =>
            axis == 0 ? (int)m_ChildAlignment % 3 * 0.5f : (int)m_ChildAlignment / 3 * 0.5f;

        /// <summary>Places a child along an axis: pos from the parent's left (x) or top (y) edge.</summary>
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect == null) return;
            var sizeDelta = rect.sizeDelta;
            sizeDelta[axis] = size;
            rect.sizeDelta = sizeDelta;
            PlaceChild(rect, axis, pos, size);
        }

        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos)
        {
            if (rect == null) return;
            PlaceChild(rect, axis, pos, rect.sizeDelta[axis] * (axis == 0 ? rect.localScale.x : rect.localScale.y));
        }

        private void PlaceChild(RectTransform rect, int axis, float pos, float size)
        {
            var parent = rectTransform.rect;
            var p = rect.anchoredPosition;
            if (axis == 0) p.x = parent.xMin + pos + size * rect.pivot.x;
            else p.y = parent.yMax - pos - size * (1f - rect.pivot.y);
            rect.anchoredPosition = p;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        protected override void OnDisable()
        {
            SetDirty();
            base.OnDisable();
        }

        protected void SetDirty()
        {
            if (isActiveAndEnabled) LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }

        protected void SetProperty<T>(ref T field, T value)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            SetDirty();
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;
        [SerializeField] protected bool m_ChildScaleWidth;
        [SerializeField] protected bool m_ChildScaleHeight;
        [SerializeField] protected bool m_ReverseArrangement;

        public float spacing { get => m_Spacing; set => SetProperty(ref m_Spacing, value); }
        public bool childForceExpandWidth { get => m_ChildForceExpandWidth; set => SetProperty(ref m_ChildForceExpandWidth, value); }
        public bool childForceExpandHeight { get => m_ChildForceExpandHeight; set => SetProperty(ref m_ChildForceExpandHeight, value); }
        public bool childControlWidth { get => m_ChildControlWidth; set => SetProperty(ref m_ChildControlWidth, value); }
        public bool childControlHeight { get => m_ChildControlHeight; set => SetProperty(ref m_ChildControlHeight, value); }
        public bool childScaleWidth { get => m_ChildScaleWidth; set => SetProperty(ref m_ChildScaleWidth, value); }
        public bool childScaleHeight { get => m_ChildScaleHeight; set => SetProperty(ref m_ChildScaleHeight, value); }
        public bool reverseArrangement { get => m_ReverseArrangement; set => SetProperty(ref m_ReverseArrangement, value); }

        private bool Control(int axis) => axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
        private bool Expand(int axis) => axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
        private bool UseScale(int axis) => axis == 0 ? m_ChildScaleWidth : m_ChildScaleHeight;

        private void ChildSizes(RectTransform child, int axis, out float min, out float preferred, out float flexible)
        {
            if (Control(axis))
            {
                min = LayoutUtility.GetMinSize(child, axis);
                preferred = LayoutUtility.GetPreferredSize(child, axis);
                flexible = LayoutUtility.GetFlexibleSize(child, axis);
            }
            else
            {
                min = preferred = child.sizeDelta[axis];
                flexible = 0f;
            }
            if (Expand(axis)) flexible = Mathf.Max(flexible, 1f);
        }

        private float Scale(RectTransform child, int axis) => UseScale(axis) ? (axis == 0 ? child.localScale.x : child.localScale.y) : 1f;

        /// <summary>Totals along one axis: summed with spacing on the main axis, the largest across.</summary>
        protected void CalcAlongAxis(int axis, bool isVertical)
        {
            var combined = (axis == 0) == !isVertical;
            var pad = axis == 0 ? padding.horizontal : padding.vertical;
            float totalMin = pad, totalPreferred = pad, totalFlexible = 0f;
            var children = rectChildren;
            for (var i = 0; i < children.Count; i++)
            {
                ChildSizes(children[i], axis, out var min, out var preferred, out var flexible);
                var scale = Scale(children[i], axis);
                if (combined)
                {
                    totalMin += min * scale + (i > 0 ? m_Spacing : 0f);
                    totalPreferred += preferred * scale + (i > 0 ? m_Spacing : 0f);
                    totalFlexible += flexible;
                }
                else
                {
                    totalMin = Mathf.Max(min * scale + pad, totalMin);
                    totalPreferred = Mathf.Max(preferred * scale + pad, totalPreferred);
                    totalFlexible = Mathf.Max(flexible, totalFlexible);
                }
            }
            totalPreferred = Mathf.Max(totalMin, totalPreferred);
            SetLayoutInputForAxis(totalMin, totalPreferred, totalFlexible, axis);
        }

        /// <summary>Sizes and places the children along one axis within the group's rectangle.</summary>
        protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            CalcAlongAxis(axis, isVertical);
            var size = rectTransform.rect.size[axis];
            var alongOtherAxis = (axis == 0) == isVertical;
            var children = rectChildren;
            if (m_ReverseArrangement) children.Reverse();
            if (alongOtherAxis)
            {
                var inner = size - (axis == 0 ? padding.horizontal : padding.vertical);
                foreach (var child in children)
                {
                    ChildSizes(child, axis, out var min, out var preferred, out var flexible);
                    var scale = Scale(child, axis);
                    var required = Mathf.Clamp(inner, min, flexible > 0 ? size : preferred);
                    var start = GetStartOffset(axis, required * scale);
                    if (Control(axis)) SetChildAlongAxis(child, axis, start, required);
                    else SetChildAlongAxis(child, axis, GetStartOffset(axis, child.sizeDelta[axis] * scale));
                }
                return;
            }
            var pos = axis == 0 ? (float)padding.left : padding.top;
            var surplus = size - GetTotalPreferredSize(axis);
            var flexibleShare = 0f;
            var totalFlexible = GetTotalFlexibleSize(axis);
            if (surplus > 0 && totalFlexible == 0) pos = GetStartOffset(axis, GetTotalPreferredSize(axis) - (axis == 0 ? padding.horizontal : padding.vertical));
            else if (surplus > 0 && totalFlexible > 0) flexibleShare = surplus / totalFlexible;
            var minMaxLerp = 1f;
            if (surplus < 0)
            {
                // Less room than preferred: between min and preferred sizes.
                var minTotal = GetTotalMinSize(axis);
                var prefTotal = GetTotalPreferredSize(axis);
                minMaxLerp = prefTotal > minTotal ? Mathf.Clamp01((size - minTotal) / (prefTotal - minTotal)) : 0f;
            }
            foreach (var child in children)
            {
                ChildSizes(child, axis, out var min, out var preferred, out var flexible);
                var scale = Scale(child, axis);
                var childSize = Mathf.Lerp(min, preferred, minMaxLerp) + flexible * flexibleShare;
                if (Control(axis)) SetChildAlongAxis(child, axis, pos, childSize);
                else
                {
                    childSize = child.sizeDelta[axis];
                    SetChildAlongAxis(child, axis, pos);
                }
                pos += childSize * scale + m_Spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal() => CalcAlongAxis(0, false);
        public override void CalculateLayoutInputVertical() => CalcAlongAxis(1, false);
        public override void SetLayoutHorizontal() => SetChildrenAlongAxis(0, false);
        public override void SetLayoutVertical() => SetChildrenAlongAxis(1, false);
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal() => CalcAlongAxis(0, true);
        public override void CalculateLayoutInputVertical() => CalcAlongAxis(1, true);
        public override void SetLayoutHorizontal() => SetChildrenAlongAxis(0, true);
        public override void SetLayoutVertical() => SetChildrenAlongAxis(1, true);
    }

    /// <summary>Cells of one size in rows and columns.</summary>
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        [SerializeField] protected Corner m_StartCorner = Corner.UpperLeft;
        [SerializeField] protected Axis m_StartAxis = Axis.Horizontal;
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;
        [SerializeField] protected Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] protected int m_ConstraintCount = 2;

        public Corner startCorner { get => m_StartCorner; set => SetProperty(ref m_StartCorner, value); }
        public Axis startAxis { get => m_StartAxis; set => SetProperty(ref m_StartAxis, value); }
        public Vector2 cellSize { get => m_CellSize; set => SetProperty(ref m_CellSize, value); }
        public Vector2 spacing { get => m_Spacing; set => SetProperty(ref m_Spacing, value); }
        public Constraint constraint { get => m_Constraint; set => SetProperty(ref m_Constraint, value); }
        public int constraintCount { get => m_ConstraintCount; set => SetProperty(ref m_ConstraintCount, Mathf.Max(1, value)); }

        // Columns and rows for the present children and width.
        private void Grid(out int columns, out int rows)
        {
            var n = rectChildren.Count;
            if (m_Constraint == Constraint.FixedColumnCount)
            {
                columns = m_ConstraintCount;
                rows = Mathf.Max(1, Mathf.CeilToInt(n / (float)columns));
            }
            else if (m_Constraint == Constraint.FixedRowCount)
            {
                rows = m_ConstraintCount;
                columns = Mathf.Max(1, Mathf.CeilToInt(n / (float)rows));
            }
            else
            {
                var width = rectTransform.rect.width - padding.horizontal;
                columns = Mathf.Max(1, Mathf.FloorToInt((width + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
                rows = Mathf.Max(1, Mathf.CeilToInt(n / (float)columns));
            }
        }

        public override void CalculateLayoutInputHorizontal()
        {
            Grid(out var columns, out _);
            var pref = padding.horizontal + (m_CellSize.x + m_Spacing.x) * columns - m_Spacing.x;
            SetLayoutInputForAxis(pref, pref, 0, 0);
        }

        public override void CalculateLayoutInputVertical()
        {
            Grid(out _, out var rows);
            var pref = padding.vertical + (m_CellSize.y + m_Spacing.y) * rows - m_Spacing.y;
            SetLayoutInputForAxis(pref, pref, 0, 1);
        }

        public override void SetLayoutHorizontal() => Place(0);
        public override void SetLayoutVertical() => Place(1);

        private void Place(int axis)
        {
            Grid(out var columns, out var rows);
            var children = rectChildren;
            for (var i = 0; i < children.Count; i++)
            {
                int x, y;
                if (m_StartAxis == Axis.Horizontal) { x = i % columns; y = i / columns; }
                else { y = i % rows; x = i / rows; }
                if ((int)m_StartCorner % 2 == 1) x = columns - 1 - x;
                if ((int)m_StartCorner / 2 == 1) y = rows - 1 - y;
                if (axis == 0) SetChildAlongAxis(children[i], 0, padding.left + (m_CellSize.x + m_Spacing.x) * x, m_CellSize.x);
                else SetChildAlongAxis(children[i], 1, padding.top + (m_CellSize.y + m_Spacing.y) * y, m_CellSize.y);
            }
        }
    }

    /// <summary>Sizes its own rectangle to its min or preferred size.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }

        [SerializeField] protected FitMode m_HorizontalFit = FitMode.Unconstrained;
        [SerializeField] protected FitMode m_VerticalFit = FitMode.Unconstrained;

        public FitMode horizontalFit { get => m_HorizontalFit; set { if (m_HorizontalFit == value) return; m_HorizontalFit = value; SetDirty(); } }
        public FitMode verticalFit { get => m_VerticalFit; set { if (m_VerticalFit == value) return; m_VerticalFit = value; SetDirty(); } }

        private void Fit(int axis)
        {
            var mode = axis == 0 ? m_HorizontalFit : m_VerticalFit;
            if (mode == FitMode.Unconstrained) return;
            var rt = transform as RectTransform;
            var size = mode == FitMode.MinSize ? LayoutUtility.GetMinSize(rt, axis) : LayoutUtility.GetPreferredSize(rt, axis);
            rt.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
        }

        public virtual void SetLayoutHorizontal() => Fit(0);
        public virtual void SetLayoutVertical() => Fit(1);

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        protected void SetDirty()
        {
            if (isActiveAndEnabled) LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
        }
    }

    /// <summary>Keeps its rectangle at an aspect ratio.</summary>
    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public class AspectRatioFitter : UIBehaviour, ILayoutSelfController
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }

        [SerializeField] private AspectMode m_AspectMode = AspectMode.None;
        [SerializeField] private float m_AspectRatio = 1;

        public AspectMode aspectMode { get => m_AspectMode; set { m_AspectMode = value; Apply(); } }
        public float aspectRatio { get => m_AspectRatio; set { m_AspectRatio = value; Apply(); } }

        private void Apply()
        {
            var rt = transform as RectTransform;
            if (rt == null || m_AspectRatio <= 0) return;
            var size = rt.sizeDelta;
            var parent = rt.parent as RectTransform;
            switch (m_AspectMode)
            {
                case AspectMode.WidthControlsHeight: size.y = size.x / m_AspectRatio; break;
                case AspectMode.HeightControlsWidth: size.x = size.y * m_AspectRatio; break;
                case AspectMode.FitInParent:
                case AspectMode.EnvelopeParent:
                    if (parent == null) break;
                    var p = parent.rect.size;
                    var byWidth = new Vector2(p.x, p.x / m_AspectRatio);
                    var byHeight = new Vector2(p.y * m_AspectRatio, p.y);
                    var fitWidth = byWidth.y <= p.y;
                    size = m_AspectMode == AspectMode.FitInParent ? (fitWidth ? byWidth : byHeight) : (fitWidth ? byHeight : byWidth);
                    break;
            }
            rt.sizeDelta = size;
        }

        public virtual void SetLayoutHorizontal() => Apply();
        public virtual void SetLayoutVertical() => Apply();

        protected override void OnEnable()
        {
            base.OnEnable();
            Apply();
        }
    }

    /// <summary>Runs layout: at once for a subtree, or at the end of the frame for what was marked.</summary>
    public static class LayoutRebuilder
    {
        private static readonly List<RectTransform> Pending = new List<RectTransform>();
        private static bool _hooked;

        /// <summary>Sizes and places the layout of the rectangle and everything beneath it now.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null || !Object.IsAlive(layoutRoot)) return;
            Rebuild(layoutRoot);
        }

        private static void Rebuild(RectTransform rect)
        {
            if (!rect.gameObject.activeInHierarchy) return;
            foreach (var axis in new[] { 0, 1 })
            {
                foreach (var c in Controllers<ILayoutSelfController>(rect))
                    if (axis == 0) c.SetLayoutHorizontal(); else c.SetLayoutVertical();
                foreach (var c in Controllers<ILayoutGroup>(rect))
                    if (axis == 0) c.SetLayoutHorizontal(); else c.SetLayoutVertical();
            }
            foreach (Transform child in rect)
                if (child is RectTransform rt)
                    Rebuild(rt);
        }

        private static List<T> Controllers<T>(RectTransform rect) where T : class =>
            rect.GetComponents<Component>().Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>().ToList();

        /// <summary>Marks the layout that the rectangle belongs to (its outermost layout parent) for rebuild.</summary>
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect == null) return;
            var root = rect;
            for (var t = rect.parent as RectTransform; t != null; t = t.parent as RectTransform)
            {
                if (!t.GetComponents<Component>().Any(c => c is ILayoutGroup && (!(c is Behaviour b) || b.isActiveAndEnabled))) break;
                root = t;
            }
            if (!Pending.Contains(root)) Pending.Add(root);
            if (!_hooked)
            {
                _hooked = true;
                Engine.LateFrame += RunPending;
            }
        }

        private static void RunPending()
        {
            if (Pending.Count == 0) return;
            var list = Pending.ToList();
            Pending.Clear();
            foreach (var rt in list)
                if (Object.IsAlive(rt))
                    Rebuild(rt);
        }
    }

    /// <summary>A viewport onto a larger content that the user scrolls or drags.</summary>
    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler,
        IScrollHandler, ILayoutGroup
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public enum ScrollbarVisibility { Permanent, AutoHide, AutoHideAndExpandViewport }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private float m_Elasticity = 0.1f;
        [SerializeField] private bool m_Inertia = true;
        [SerializeField] private float m_DecelerationRate = 0.135f;
        [SerializeField] private float m_ScrollSensitivity = 1.0f;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private Scrollbar m_HorizontalScrollbar;
        [SerializeField] private Scrollbar m_VerticalScrollbar;
        [SerializeField] private ScrollbarVisibility m_HorizontalScrollbarVisibility;
        [SerializeField] private ScrollbarVisibility m_VerticalScrollbarVisibility;
        [SerializeField] private float m_HorizontalScrollbarSpacing;
        [SerializeField] private float m_VerticalScrollbarSpacing;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        [NonSerialized] private Vector2 m_Velocity;
        [NonSerialized] private bool m_Dragging;
        [NonSerialized] private Vector2 m_LastNormalized = new Vector2(float.NaN, float.NaN);

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public MovementType movementType { get => m_MovementType; set => m_MovementType = value; }
        public float elasticity { get => m_Elasticity; set => m_Elasticity = value; }
        public bool inertia { get => m_Inertia; set => m_Inertia = value; }
        public float decelerationRate { get => m_DecelerationRate; set => m_DecelerationRate = value; }
        public float scrollSensitivity { get => m_ScrollSensitivity; set => m_ScrollSensitivity = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public Scrollbar horizontalScrollbar { get => m_HorizontalScrollbar; set => m_HorizontalScrollbar = value; }
        public Scrollbar verticalScrollbar { get => m_VerticalScrollbar; set => m_VerticalScrollbar = value; }
        public ScrollbarVisibility horizontalScrollbarVisibility { get => m_HorizontalScrollbarVisibility; set => m_HorizontalScrollbarVisibility = value; }
        public ScrollbarVisibility verticalScrollbarVisibility { get => m_VerticalScrollbarVisibility; set => m_VerticalScrollbarVisibility = value; }
        public float horizontalScrollbarSpacing { get => m_HorizontalScrollbarSpacing; set => m_HorizontalScrollbarSpacing = value; }
        public float verticalScrollbarSpacing { get => m_VerticalScrollbarSpacing; set => m_VerticalScrollbarSpacing = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }

        protected RectTransform viewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;

        // The content's and the view's rectangles in the view's space.
        private Rect ViewBounds => viewRect.rect;

        private Rect ContentBounds
        {
            get
            {
                if (m_Content == null) return new Rect();
                var r = m_Content.rect;
                var min = viewRect.InverseTransformPoint(m_Content.TransformPoint(new Vector3(r.xMin, r.yMin, 0)));
                var max = viewRect.InverseTransformPoint(m_Content.TransformPoint(new Vector3(r.xMax, r.yMax, 0)));
                return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
            }
        }

        /// <summary>0 at the left/bottom end of the content, 1 at the right/top end.</summary>
        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalizedPosition(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalizedPosition(value, 1); }

        private float GetNormalized(int axis)
        {
            var c = ContentBounds;
            var v = ViewBounds;
            var contentSize = c.size[axis];
            var viewSize = v.size[axis];
            var cMin = c.position[axis];
            var vMin = v.position[axis];
            if (contentSize <= viewSize) return vMin > cMin ? 1f : 0f;
            return (vMin - cMin) / (contentSize - viewSize);
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null) return;
            var c = ContentBounds;
            var v = ViewBounds;
            var hidden = c.size[axis] - v.size[axis];
            var wantedMin = v.position[axis] - value * hidden;
            var offset = wantedMin - c.position[axis];
            if (Mathf.Abs(offset) <= 0.01f) return;
            var p = m_Content.localPosition;
            p[axis] += offset;
            m_Content.localPosition = p;
            m_Velocity[axis] = 0;
            NotifyChanged();
        }

        private void NotifyChanged()
        {
            var n = normalizedPosition;
            if (n == m_LastNormalized) return;
            m_LastNormalized = n;
            if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.SetValueWithoutNotify(n.x);
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.SetValueWithoutNotify(n.y);
            m_OnValueChanged.Invoke(n);
        }

        // Moves the content by a delta in view space, kept inside the view unless unrestricted.
        private void MoveContent(Vector2 delta)
        {
            if (m_Content == null) return;
            if (!m_Horizontal) delta.x = 0;
            if (!m_Vertical) delta.y = 0;
            var p = m_Content.localPosition;
            p.x += delta.x;
            p.y += delta.y;
            m_Content.localPosition = p;
            if (m_MovementType != MovementType.Unrestricted) ClampContent();
            NotifyChanged();
        }

        private void ClampContent()
        {
            for (var axis = 0; axis < 2; axis++)
            {
                var n = GetNormalized(axis);
                var c = ContentBounds;
                if (c.size[axis] <= ViewBounds.size[axis])
                {
                    // Content smaller than the view: it rests at the view's top/left edge.
                    var offset = axis == 0 ? ViewBounds.xMin - c.xMin : ViewBounds.yMax - c.yMax;
                    var q = m_Content.localPosition;
                    q[axis] += offset;
                    m_Content.localPosition = q;
                }
                else if (n < 0f || n > 1f) SetNormalizedPosition(Mathf.Clamp01(n), axis);
            }
        }

        public virtual void StopMovement() => m_Velocity = Vector2.zero;

        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive()) return;
            // A wheel turned up (positive) moves the content down, showing what is above.
            var delta = new Vector2(data.scrollDelta.x, -data.scrollDelta.y);
            if (m_Vertical && !m_Horizontal && Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x;
            if (m_Horizontal && !m_Vertical && Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y;
            MoveContent(delta * m_ScrollSensitivity);
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) m_Velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            m_Dragging = true;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            MoveContent(eventData.delta);
        }

        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
        public virtual void Rebuild(CanvasUpdate executing) { }
    }
}
