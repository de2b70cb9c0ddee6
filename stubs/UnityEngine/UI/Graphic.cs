// Stand-in for the engine's UI graphics (UnityEngine.UI): Graphic, MaskableGraphic, Image,
// RawImage, Text, the text settings (FontData and the UnityEngine text enums), masks and the mesh
// effects Shadow and Outline. Nothing is drawn: each keeps what a person would see on it (text,
// color, sprite, fill amount) for the player to read; cross-fades apply at once to the
// CanvasRenderer's color.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    /// <summary>What a UI element is drawn with: its color, alpha and material (kept, not drawn).</summary>
    [DisallowMultipleComponent]
    public sealed class CanvasRenderer : Component
    {
        [NonSerialized] private Color m_Color = Color.white;
        [NonSerialized] private Material m_Material;

        public bool cull { get; set; }
        public bool hasMoved => false;
        public int absoluteDepth => transform.GetSiblingIndex();
        public int materialCount { get; set; } = 1;
        public bool cullTransparentMesh { get; set; }

        public void SetColor(Color color) => m_Color = color;
        public Color GetColor() => m_Color;
        public float GetAlpha() => m_Color.a;
        public void SetAlpha(float alpha) => m_Color = new Color(m_Color.r, m_Color.g, m_Color.b, alpha);
        public float GetInheritedAlpha() => m_Color.a * CanvasGroup.EffectiveAlpha(gameObject);
        public void SetMaterial(Material material, int index) => m_Material = material;
        public Material GetMaterial() => m_Material;
        public Material GetMaterial(int index) => m_Material;
        public void Clear() { }
    }
}

namespace UnityEngine.UI
{
    /// <summary>The base of the visible UI elements: color, material and raycast target.</summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;
        [SerializeField] private Vector4 m_RaycastPadding;
        [NonSerialized] private int m_DirtyCount;

        private static Material s_DefaultUI;

        public static Material defaultGraphicMaterial => s_DefaultUI ?? (s_DefaultUI = new Material(Shader.Find("UI/Default")));

        public virtual Color color
        {
            get => m_Color;
            set
            {
                if (m_Color.Equals(value)) return;
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public Vector4 raycastPadding { get => m_RaycastPadding; set => m_RaycastPadding = value; }

        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>();
        public int depth => canvas == null ? -1 : transform.GetSiblingIndex();

        public virtual Material defaultMaterial => defaultGraphicMaterial;

        public virtual Material material
        {
            get => m_Material != null ? m_Material : defaultMaterial;
            set
            {
                if (m_Material == value) return;
                m_Material = value;
                SetMaterialDirty();
            }
        }

        public virtual Material materialForRendering => material;
        public virtual Texture mainTexture => null;

        /// <summary>How many times the element was marked for rebuilding (nothing is rebuilt here).</summary>
        public int dirtyCount => m_DirtyCount;

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        public virtual void SetLayoutDirty()
        {
            m_DirtyCount++;
            if (isActiveAndEnabled) LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }

        public virtual void SetVerticesDirty() => m_DirtyCount++;
        public virtual void SetMaterialDirty() => m_DirtyCount++;
        public virtual void Rebuild(CanvasUpdate update) { }
        public virtual void LayoutComplete() { }
        public virtual void GraphicUpdateComplete() { }
        public virtual void SetNativeSize() { }

        public virtual bool Raycast(Vector2 sp, Camera eventCamera) =>
            isActiveAndEnabled && CanvasGroup.AllowsRaycasts(gameObject) &&
            RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, eventCamera);

        // Fades finish at once: nothing is animated on screen.
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) =>
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            var r = canvasRenderer;
            if (r == null || !useRGB && !useAlpha) return;
            var current = r.GetColor();
            r.SetColor(new Color(useRGB ? targetColor.r : current.r, useRGB ? targetColor.g : current.g,
                useRGB ? targetColor.b : current.b, useAlpha ? targetColor.a : current.a));
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) =>
            canvasRenderer?.SetAlpha(alpha);

        public Vector2 PixelAdjustPoint(Vector2 point) => point;
        public Rect GetPixelAdjustedRect() => rectTransform != null ? rectTransform.rect : new Rect();

        protected override void OnEnable()
        {
            base.OnEnable();
            SetAllDirty();
        }
    }

    public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }

    public interface IMaskable { void RecalculateMasking(); }
    public interface IClippable { void RecalculateClipping(); }

    public abstract class MaskableGraphic : Graphic, IMaskable, IClippable
    {
        [Serializable]
        public class CullStateChangedEvent : Events.UnityEvent<bool> { }

        [SerializeField] private bool m_Maskable = true;
        [SerializeField] private CullStateChangedEvent m_OnCullStateChanged = new CullStateChangedEvent();

        public bool maskable { get => m_Maskable; set { m_Maskable = value; SetMaterialDirty(); } }
        public CullStateChangedEvent onCullStateChanged { get => m_OnCullStateChanged; set => m_OnCullStateChanged = value; }
        public bool isMaskingGraphic { get; set; }

        public virtual void RecalculateMasking() => SetMaterialDirty();
        public virtual void RecalculateClipping() { }
    }

    /// <summary>A sprite, with its color and fill settings.</summary>
    public class Image : MaskableGraphic, ILayoutElement
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public enum OriginHorizontal { Left, Right }
        public enum OriginVertical { Bottom, Top }
        public enum Origin90 { BottomLeft, TopLeft, TopRight, BottomRight }
        public enum Origin180 { Bottom, Left, Top, Right }
        public enum Origin360 { Bottom, Right, Top, Left }

        [SerializeField] private Sprite m_Sprite;
        [NonSerialized] private Sprite m_OverrideSprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private bool m_PreserveAspect;
        [SerializeField] private bool m_FillCenter = true;
        [SerializeField] private FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] private float m_FillAmount = 1f;
        [SerializeField] private bool m_FillClockwise = true;
        [SerializeField] private int m_FillOrigin;
        [SerializeField] private bool m_UseSpriteMesh;
        [SerializeField] private float m_PixelsPerUnitMultiplier = 1f;
        [SerializeField] private float m_AlphaHitTestMinimumThreshold;

        public Sprite sprite
        {
            get => m_Sprite;
            set
            {
                if (m_Sprite == value) return;
                m_Sprite = value;
                SetAllDirty();
            }
        }

        public Sprite overrideSprite
        {
            get => m_OverrideSprite != null ? m_OverrideSprite : sprite;
            set
            {
                if (m_OverrideSprite == value) return;
                m_OverrideSprite = value;
                SetAllDirty();
            }
        }

        public Type type { get => m_Type; set { m_Type = value; SetVerticesDirty(); } }
        public bool preserveAspect { get => m_PreserveAspect; set { m_PreserveAspect = value; SetVerticesDirty(); } }
        public bool fillCenter { get => m_FillCenter; set { m_FillCenter = value; SetVerticesDirty(); } }
        public FillMethod fillMethod { get => m_FillMethod; set { m_FillMethod = value; m_FillOrigin = 0; SetVerticesDirty(); } }
        public float fillAmount { get => m_FillAmount; set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
        public bool fillClockwise { get => m_FillClockwise; set { m_FillClockwise = value; SetVerticesDirty(); } }
        public int fillOrigin { get => m_FillOrigin; set { m_FillOrigin = value; SetVerticesDirty(); } }
        public bool useSpriteMesh { get => m_UseSpriteMesh; set { m_UseSpriteMesh = value; SetVerticesDirty(); } }
        public float pixelsPerUnitMultiplier { get => m_PixelsPerUnitMultiplier; set => m_PixelsPerUnitMultiplier = Mathf.Max(0.01f, value); }
        public float alphaHitTestMinimumThreshold { get => m_AlphaHitTestMinimumThreshold; set => m_AlphaHitTestMinimumThreshold = value; }
        public bool hasBorder => overrideSprite != null && (overrideSprite.border.x != 0f || overrideSprite.border.y != 0f || overrideSprite.border.z != 0f || overrideSprite.border.w != 0f);
        public float pixelsPerUnit => overrideSprite != null ? overrideSprite.pixelsPerUnit / 100f : 1f;

        public override Texture mainTexture => overrideSprite != null ? overrideSprite.texture : null;

        public virtual float preferredWidth => overrideSprite != null ? overrideSprite.rect.width / pixelsPerUnit : 0f;
        public virtual float preferredHeight => overrideSprite != null ? overrideSprite.rect.height / pixelsPerUnit : 0f;
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0f;
        public virtual float flexibleWidth => -1f;
        public virtual float minHeight => 0f;
        public virtual float flexibleHeight => -1f;
        public virtual int layoutPriority => 0;

        /// <summary>Sizes the rect to the sprite's pixel size.</summary>
        public override void SetNativeSize()
        {
            if (overrideSprite == null || rectTransform == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(preferredWidth, preferredHeight);
            SetAllDirty();
        }
    }

    /// <summary>A texture shown as it is, with a UV rectangle.</summary>
    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture { get => m_Texture; set { if (m_Texture == value) return; m_Texture = value; SetAllDirty(); } }
        public Rect uvRect { get => m_UVRect; set { m_UVRect = value; SetVerticesDirty(); } }
        public override Texture mainTexture => m_Texture;

        public override void SetNativeSize()
        {
            if (m_Texture == null || rectTransform == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(m_Texture.width * uvRect.width, m_Texture.height * uvRect.height);
        }
    }

    /// <summary>The text settings of a Text.</summary>
    [Serializable]
    public class FontData
    {
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private FontStyle m_FontStyle = FontStyle.Normal;
        [SerializeField] private bool m_BestFit;
        [SerializeField] private int m_MinSize = 10;
        [SerializeField] private int m_MaxSize = 40;
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] private bool m_AlignByGeometry;
        [SerializeField] private bool m_RichText = true;
        [SerializeField] private HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
        [SerializeField] private VerticalWrapMode m_VerticalOverflow = VerticalWrapMode.Truncate;
        [SerializeField] private float m_LineSpacing = 1f;

        public static FontData defaultFontData => new FontData();

        public Font font { get => m_Font; set => m_Font = value; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
        public FontStyle fontStyle { get => m_FontStyle; set => m_FontStyle = value; }
        public bool bestFit { get => m_BestFit; set => m_BestFit = value; }
        public int minSize { get => m_MinSize; set => m_MinSize = value; }
        public int maxSize { get => m_MaxSize; set => m_MaxSize = value; }
        public TextAnchor alignment { get => m_Alignment; set => m_Alignment = value; }
        public bool alignByGeometry { get => m_AlignByGeometry; set => m_AlignByGeometry = value; }
        public bool richText { get => m_RichText; set => m_RichText = value; }
        public HorizontalWrapMode horizontalOverflow { get => m_HorizontalOverflow; set => m_HorizontalOverflow = value; }
        public VerticalWrapMode verticalOverflow { get => m_VerticalOverflow; set => m_VerticalOverflow = value; }
        public float lineSpacing { get => m_LineSpacing; set => m_LineSpacing = value; }
    }

    /// <summary>A label: its text and text settings.</summary>
    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] private FontData m_FontData = FontData.defaultFontData;
        [SerializeField] protected string m_Text = "";

        private FontData Data => m_FontData ?? (m_FontData = FontData.defaultFontData);

        public virtual string text
        {
            get => m_Text;
            set
            {
                var v = value ?? "";
                if (m_Text == v) return;
                m_Text = v;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public Font font
        {
            get => Data.font;
            set
            {
                if (Data.font == value) return;
                Data.font = value;
                SetAllDirty();
            }
        }

        public int fontSize { get => Data.fontSize; set { Data.fontSize = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public FontStyle fontStyle { get => Data.fontStyle; set { Data.fontStyle = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public TextAnchor alignment { get => Data.alignment; set { Data.alignment = value; SetVerticesDirty(); } }
        public bool alignByGeometry { get => Data.alignByGeometry; set => Data.alignByGeometry = value; }
        public bool supportRichText { get => Data.richText; set { Data.richText = value; SetVerticesDirty(); } }
        public bool resizeTextForBestFit { get => Data.bestFit; set { Data.bestFit = value; SetVerticesDirty(); } }
        public int resizeTextMinSize { get => Data.minSize; set => Data.minSize = value; }
        public int resizeTextMaxSize { get => Data.maxSize; set => Data.maxSize = value; }
        public HorizontalWrapMode horizontalOverflow { get => Data.horizontalOverflow; set { Data.horizontalOverflow = value; SetVerticesDirty(); } }
        public VerticalWrapMode verticalOverflow { get => Data.verticalOverflow; set { Data.verticalOverflow = value; SetVerticesDirty(); } }
        public float lineSpacing { get => Data.lineSpacing; set { Data.lineSpacing = value; SetVerticesDirty(); } }
        public float pixelsPerUnit => canvas != null ? canvas.scaleFactor : 1f;

        public override Texture mainTexture => null;

        /// <summary>The size the text needs, estimated from its characters and font size.</summary>
        public virtual float preferredWidth => TextMetrics.Width(m_Text, fontSize, supportRichText);
        public virtual float preferredHeight => TextMetrics.Height(m_Text, fontSize, lineSpacing, supportRichText);

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0f;
        public virtual float flexibleWidth => -1f;
        public virtual float minHeight => 0f;
        public virtual float flexibleHeight => -1f;
        public virtual int layoutPriority => 0;

        public void FontTextureChanged() => SetAllDirty();
    }

    // Estimates of text size with no font rendering: an average character is half an em wide,
    // a line is the font size times the spacing (plus a fifth for leading).
    internal static class TextMetrics
    {
        internal static string StripTags(string s)
        {
            if (string.IsNullOrEmpty(s)) return "";
            var sb = new System.Text.StringBuilder(s.Length);
            var depth = 0;
            foreach (var c in s)
            {
                if (c == '<') { depth++; continue; }
                if (c == '>' && depth > 0) { depth--; continue; }
                if (depth == 0) sb.Append(c);
            }
            return sb.ToString();
        }

        internal static string[] Lines(string text, bool rich) =>
            (rich ? StripTags(text) : text ?? "").Replace("\r\n", "\n").Split('\n');

        internal static float Width(string text, float fontSize, bool rich)
        {
            var max = 0;
            foreach (var line in Lines(text, rich)) max = Math.Max(max, line.Length);
            return max * fontSize * 0.5f;
        }

        internal static float Height(string text, float fontSize, float lineSpacing, bool rich) =>
            string.IsNullOrEmpty(text) ? 0f : Lines(text, rich).Length * fontSize * 1.2f * lineSpacing;
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        protected Graphic graphic => GetComponent<Graphic>();

        protected override void OnEnable()
        {
            base.OnEnable();
            if (graphic != null) graphic.SetVerticesDirty();
        }

        protected override void OnDisable()
        {
            if (graphic != null) graphic.SetVerticesDirty();
            base.OnDisable();
        }
    }

    /// <summary>A drop shadow under the graphic (kept as settings).</summary>
    public class Shadow : BaseMeshEffect
    {
        [SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] private Vector2 m_EffectDistance = new Vector2(1f, -1f);
        [SerializeField] private bool m_UseGraphicAlpha = true;

        public Color effectColor { get => m_EffectColor; set { m_EffectColor = value; graphic?.SetVerticesDirty(); } }
        public Vector2 effectDistance { get => m_EffectDistance; set { m_EffectDistance = value; graphic?.SetVerticesDirty(); } }
        public bool useGraphicAlpha { get => m_UseGraphicAlpha; set { m_UseGraphicAlpha = value; graphic?.SetVerticesDirty(); } }
    }

    /// <summary>An outline around the graphic (kept as settings; shown or hidden by enabling it).</summary>
    public class Outline : Shadow { }

    public class PositionAsUV1 : BaseMeshEffect { }

    /// <summary>Masks the children to the graphic's shape (kept as a setting).</summary>
    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public class Mask : UIBehaviour
    {
        [SerializeField] private bool m_ShowMaskGraphic = true;
        public bool showMaskGraphic { get => m_ShowMaskGraphic; set => m_ShowMaskGraphic = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public Graphic graphic => GetComponent<Graphic>();
        public virtual bool MaskEnabled() => IsActive() && graphic != null;
    }

    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public class RectMask2D : UIBehaviour
    {
        [SerializeField] private Vector4 m_Padding;
        [SerializeField] private Vector2Int m_Softness;
        public Vector4 padding { get => m_Padding; set => m_Padding = value; }
        public Vector2Int softness { get => m_Softness; set => m_Softness = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public Rect canvasRect => rectTransform.rect;
    }
}
