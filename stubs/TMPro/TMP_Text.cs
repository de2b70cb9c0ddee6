// Stand-in for the TextMeshPro text package (namespace TMPro): TMP_Text with TextMeshProUGUI
// (UI text) and TextMeshPro (3D text), font assets, the alignment and style enums and the text
// info. Nothing is rendered: the text and its settings are kept for the player to read; the
// text info (characters, words, lines) and preferred sizes are computed from the text; a
// change marks havePropertiesChanged until the end of the frame, when the engine would rebuild
// the mesh.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles
    {
        Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32,
        Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512
    }

    public enum FontWeight { Thin = 100, ExtraLight = 200, Light = 300, Regular = 400, Medium = 500, SemiBold = 600, Bold = 700, Heavy = 800, Black = 900 }

    public enum HorizontalAlignmentOptions { Left = 1, Center = 2, Right = 4, Justified = 8, Flush = 16, Geometry = 32 }

    public enum VerticalAlignmentOptions { Top = 256, Middle = 512, Bottom = 1024, Baseline = 2048, Geometry = 4096, Capline = 8192 }

    /// <summary>A horizontal and a vertical alignment combined (their flags added).</summary>
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, TopFlush = 272, TopGeoAligned = 288,
        Left = 513, Center = 514, Right = 516, Justified = 520, Flush = 528, CenterGeoAligned = 544,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032, BottomFlush = 1040, BottomGeoAligned = 1056,
        BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052, BaselineJustified = 2056, BaselineFlush = 2064, BaselineGeoAligned = 2080,
        MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100, MidlineJustified = 4104, MidlineFlush = 4112, MidlineGeoAligned = 4128,
        CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196, CaplineJustified = 8200, CaplineFlush = 8208, CaplineGeoAligned = 8224,
        Converted = 65535
    }

    public enum TextOverflowModes { Overflow = 0, Ellipsis = 1, Masking = 2, Truncate = 3, ScrollRect = 4, Page = 5, Linked = 6 }
    public enum TextureMappingOptions { Character = 0, Line = 1, Paragraph = 2, MatchAspect = 3 }
    public enum TMP_TextElementType { Character, Sprite }

    public abstract class TMP_Asset : ScriptableObject
    {
        public int hashCode;
        public Material material;
        public int materialHashCode;
    }

    /// <summary>A font for TMP texts (a source font and a material; no glyphs are generated).</summary>
    public class TMP_FontAsset : TMP_Asset
    {
        [SerializeField] private Font m_SourceFontFile;
        public List<TMP_FontAsset> fallbackFontAssetTable = new List<TMP_FontAsset>();
        public bool isMultiAtlasTexturesEnabled;

        public Font sourceFontFile => m_SourceFontFile;

        public static TMP_FontAsset CreateFontAsset(Font font)
        {
            if (font == null) return null;
            var asset = CreateInstance<TMP_FontAsset>();
            asset.name = font.name;
            asset.m_SourceFontFile = font;
            return asset;
        }

        public bool HasCharacter(char character) => m_SourceFontFile == null || m_SourceFontFile.HasCharacter(character);
        public bool HasCharacters(string text) => (text ?? "").All(HasCharacter);
    }

    public class TMP_SpriteAsset : TMP_Asset
    {
        public List<TMP_SpriteAsset> fallbackSpriteAssets = new List<TMP_SpriteAsset>();
    }

    public class TMP_StyleSheet : ScriptableObject { }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public int lineNumber;
        public int pageNumber;
        public bool isVisible;
        public TMP_TextElementType elementType;
        public float pointSize;
        public FontStyles style;
        public Color32 color;
    }

    public struct TMP_WordInfo
    {
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public int characterCount;

        public TMP_Text textComponent;

        public string GetWord()
        {
            var chars = textComponent.textInfo.characterInfo;
            var sb = new StringBuilder();
            for (var i = firstCharacterIndex; i < firstCharacterIndex + characterCount && i < chars.Length; i++)
                sb.Append(chars[i].character);
            return sb.ToString();
        }
    }

    public struct TMP_LineInfo
    {
        public int characterCount;
        public int visibleCharacterCount;
        public int firstCharacterIndex;
        public int lastCharacterIndex;
    }

    /// <summary>What the text is made of after parsing: characters, words and lines.</summary>
    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount;
        public int spriteCount;
        public int spaceCount;
        public int wordCount;
        public int linkCount;
        public int lineCount;
        public int pageCount;
        public int materialCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_WordInfo[] wordInfo = new TMP_WordInfo[0];
        public TMP_LineInfo[] lineInfo = new TMP_LineInfo[0];

        public TMP_TextInfo() { }
        public TMP_TextInfo(TMP_Text textComponent) { this.textComponent = textComponent; }

        public void Clear()
        {
            characterCount = spriteCount = spaceCount = wordCount = linkCount = lineCount = pageCount = 0;
            characterInfo = new TMP_CharacterInfo[0];
            wordInfo = new TMP_WordInfo[0];
            lineInfo = new TMP_LineInfo[0];
        }

        internal void Fill(string parsed, TMP_Text owner)
        {
            textComponent = owner;
            var chars = new List<TMP_CharacterInfo>();
            var words = new List<TMP_WordInfo>();
            var lines = new List<TMP_LineInfo>();
            var line = 0;
            var lineStart = 0;
            var wordStart = -1;
            spaceCount = 0;
            for (var i = 0; i < parsed.Length; i++)
            {
                var c = parsed[i];
                chars.Add(new TMP_CharacterInfo
                {
                    character = c, index = i, lineNumber = line, isVisible = !char.IsWhiteSpace(c),
                    pointSize = owner.fontSize, style = owner.fontStyle, color = owner.color
                });
                if (char.IsWhiteSpace(c)) spaceCount++;
                var wordChar = char.IsLetterOrDigit(c) || c == '\'' || c == '-';
                if (wordChar && wordStart < 0) wordStart = i;
                if (!wordChar && wordStart >= 0)
                {
                    words.Add(new TMP_WordInfo { firstCharacterIndex = wordStart, lastCharacterIndex = i - 1, characterCount = i - wordStart, textComponent = owner });
                    wordStart = -1;
                }
                if (c == '\n')
                {
                    lines.Add(LineOf(chars, lineStart, i));
                    line++;
                    lineStart = i + 1;
                }
            }
            if (wordStart >= 0)
                words.Add(new TMP_WordInfo { firstCharacterIndex = wordStart, lastCharacterIndex = parsed.Length - 1, characterCount = parsed.Length - wordStart, textComponent = owner });
            if (parsed.Length > 0) lines.Add(LineOf(chars, lineStart, parsed.Length - 1));
            characterInfo = chars.ToArray();
            wordInfo = words.ToArray();
            lineInfo = lines.ToArray();
            characterCount = characterInfo.Length;
            wordCount = wordInfo.Length;
            lineCount = lineInfo.Length;
            pageCount = lineCount > 0 ? 1 : 0;
            materialCount = 1;
        }

        private static TMP_LineInfo LineOf(List<TMP_CharacterInfo> chars, int first, int last) => new TMP_LineInfo
        {
            firstCharacterIndex = first,
            lastCharacterIndex = last,
            characterCount = last - first + 1,
            visibleCharacterCount = chars.Skip(first).Take(last - first + 1).Count(ci => ci.isVisible)
        };
    }

    /// <summary>The base of the TMP texts: the text, font and layout settings.</summary>
    public abstract class TMP_Text : MaskableGraphic, ILayoutElement
    {
        private static readonly HashSet<TMP_Text> Changed = new HashSet<TMP_Text>();
        private static bool _hooked;

        [SerializeField] protected string m_text = "";
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_sharedMaterial;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected float m_fontSizeMin = 18f;
        [SerializeField] protected float m_fontSizeMax = 72f;
        [SerializeField] protected bool m_enableAutoSizing;
        [SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;
        [SerializeField] protected FontWeight m_fontWeight = FontWeight.Regular;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] protected bool m_enableWordWrapping = true;
        [SerializeField] protected TextOverflowModes m_overflowMode = TextOverflowModes.Overflow;
        [SerializeField] protected bool m_isRichText = true;
        [SerializeField] protected bool m_isRightToLeft;
        [SerializeField] protected float m_characterSpacing;
        [SerializeField] protected float m_wordSpacing;
        [SerializeField] protected float m_lineSpacing;
        [SerializeField] protected float m_paragraphSpacing;
        [SerializeField] protected Vector4 m_margin;
        [SerializeField] protected int m_maxVisibleCharacters = 99999;
        [SerializeField] protected int m_maxVisibleWords = 99999;
        [SerializeField] protected int m_maxVisibleLines = 99999;
        [SerializeField] protected int m_firstVisibleCharacter;
        [SerializeField] protected bool m_parseCtrlCharacters = true;
        [SerializeField] protected Color32 m_faceColor = new Color32(255, 255, 255, 255);
        [SerializeField] protected Color32 m_outlineColor = new Color32(0, 0, 0, 255);
        [SerializeField] protected float m_outlineWidth;
        [SerializeField] protected bool m_enableKerning = true;
        [SerializeField] protected bool m_enableExtraPadding;
        [SerializeField] protected TMP_SpriteAsset m_spriteAsset;
        [SerializeField] protected TextureMappingOptions m_horizontalMapping = TextureMappingOptions.Character;
        [SerializeField] protected TextureMappingOptions m_verticalMapping = TextureMappingOptions.Character;

        [NonSerialized] private bool m_havePropertiesChanged;
        [NonSerialized] private TMP_TextInfo m_textInfo;
        [NonSerialized] private string m_textInfoFor;

        public virtual string text
        {
            get => m_text;
            set
            {
                var v = value ?? "";
                if (m_text == v) return;
                m_text = v;
                Changed_();
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public void SetText(string sourceText) => text = sourceText;
        public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;
        public void SetText(StringBuilder sourceText) => text = sourceText?.ToString();
        public void SetText(char[] sourceText) => text = sourceText == null ? "" : new string(sourceText);
        public void SetText(string format, float arg0) => text = Format(format, arg0);
        public void SetText(string format, float arg0, float arg1) => text = Format(format, arg0, arg1);
        public void SetText(string format, float arg0, float arg1, float arg2) => text = Format(format, arg0, arg1, arg2);

        // The package's number format: {n} is argument n, {n:d} is argument n with d decimals.
        private static string Format(string format, params float[] args)
        {
            var sb = new StringBuilder();
            for (var i = 0; i < format.Length; i++)
            {
                var c = format[i];
                var close = c == '{' ? format.IndexOf('}', i) : -1;
                if (close < 0)
                {
                    sb.Append(c);
                    continue;
                }
                var inside = format.Substring(i + 1, close - i - 1).Split(':');
                if (!int.TryParse(inside[0], out var index) || index < 0 || index >= args.Length)
                {
                    sb.Append(c);
                    continue;
                }
                var decimals = inside.Length > 1 && int.TryParse(inside[1], out var d) ? d : 0;
                sb.Append(args[index].ToString("F" + decimals, CultureInfo.InvariantCulture));
                i = close;
            }
            return sb.ToString();
        }

        public TMP_FontAsset font
        {
            get => m_fontAsset;
            set
            {
                if (m_fontAsset == value) return;
                m_fontAsset = value;
                if (value != null && value.material != null) m_sharedMaterial = value.material;
                Changed_();
                SetAllDirty();
            }
        }

        public virtual Material fontSharedMaterial
        {
            get => m_sharedMaterial != null ? m_sharedMaterial : m_fontAsset != null ? m_fontAsset.material : null;
            set { m_sharedMaterial = value; Changed_(); SetMaterialDirty(); }
        }

        public virtual Material fontMaterial { get => fontSharedMaterial; set => fontSharedMaterial = value; }

        public float fontSize { get => m_fontSize; set { m_fontSize = value; Changed_(); SetVerticesDirty(); SetLayoutDirty(); } }
        public float fontSizeMin { get => m_fontSizeMin; set { m_fontSizeMin = value; Changed_(); } }
        public float fontSizeMax { get => m_fontSizeMax; set { m_fontSizeMax = value; Changed_(); } }
        public bool enableAutoSizing { get => m_enableAutoSizing; set { m_enableAutoSizing = value; Changed_(); SetVerticesDirty(); } }
        public FontStyles fontStyle { get => m_fontStyle; set { m_fontStyle = value; Changed_(); SetVerticesDirty(); SetLayoutDirty(); } }
        public FontWeight fontWeight { get => m_fontWeight; set { m_fontWeight = value; Changed_(); SetVerticesDirty(); } }
        public bool isUsingBold => (m_fontStyle & FontStyles.Bold) != 0;

        public TextAlignmentOptions alignment
        {
            get => m_textAlignment;
            set
            {
                if (m_textAlignment == value) return;
                m_textAlignment = value;
                Changed_();
                SetVerticesDirty();
            }
        }

        public HorizontalAlignmentOptions horizontalAlignment
        {
            get => (HorizontalAlignmentOptions)((int)m_textAlignment & 0xFF);
            set => alignment = (TextAlignmentOptions)((int)value | (int)verticalAlignment);
        }

        public VerticalAlignmentOptions verticalAlignment
        {
            get => (VerticalAlignmentOptions)((int)m_textAlignment & 0xFF00);
            set => alignment = (TextAlignmentOptions)((int)horizontalAlignment | (int)value);
        }

        public bool enableWordWrapping { get => m_enableWordWrapping; set { m_enableWordWrapping = value; Changed_(); SetVerticesDirty(); SetLayoutDirty(); } }
        public TextOverflowModes overflowMode { get => m_overflowMode; set { m_overflowMode = value; Changed_(); SetVerticesDirty(); } }
        public bool richText { get => m_isRichText; set { m_isRichText = value; Changed_(); SetVerticesDirty(); SetLayoutDirty(); } }
        public bool isRightToLeftText { get => m_isRightToLeft; set { m_isRightToLeft = value; Changed_(); SetVerticesDirty(); } }
        public float characterSpacing { get => m_characterSpacing; set { m_characterSpacing = value; Changed_(); SetVerticesDirty(); SetLayoutDirty(); } }
        public float wordSpacing { get => m_wordSpacing; set { m_wordSpacing = value; Changed_(); SetVerticesDirty(); SetLayoutDirty(); } }
        public float lineSpacing { get => m_lineSpacing; set { m_lineSpacing = value; Changed_(); SetVerticesDirty(); SetLayoutDirty(); } }
        public float paragraphSpacing { get => m_paragraphSpacing; set { m_paragraphSpacing = value; Changed_(); SetVerticesDirty(); } }
        public virtual Vector4 margin { get => m_margin; set { m_margin = value; Changed_(); SetVerticesDirty(); } }
        public int maxVisibleCharacters { get => m_maxVisibleCharacters; set { m_maxVisibleCharacters = value; Changed_(); SetVerticesDirty(); } }
        public int maxVisibleWords { get => m_maxVisibleWords; set { m_maxVisibleWords = value; Changed_(); SetVerticesDirty(); } }
        public int maxVisibleLines { get => m_maxVisibleLines; set { m_maxVisibleLines = value; Changed_(); SetVerticesDirty(); } }
        public int firstVisibleCharacter { get => m_firstVisibleCharacter; set { m_firstVisibleCharacter = value; Changed_(); SetVerticesDirty(); } }
        public bool parseCtrlCharacters { get => m_parseCtrlCharacters; set { m_parseCtrlCharacters = value; Changed_(); SetVerticesDirty(); } }
        public bool enableKerning { get => m_enableKerning; set { m_enableKerning = value; Changed_(); SetVerticesDirty(); } }
        public bool extraPadding { get => m_enableExtraPadding; set { m_enableExtraPadding = value; Changed_(); SetVerticesDirty(); } }
        public TMP_SpriteAsset spriteAsset { get => m_spriteAsset; set { m_spriteAsset = value; Changed_(); SetVerticesDirty(); } }
        public TextureMappingOptions horizontalMapping { get => m_horizontalMapping; set { m_horizontalMapping = value; Changed_(); } }
        public TextureMappingOptions verticalMapping { get => m_verticalMapping; set { m_verticalMapping = value; Changed_(); } }
        public Color32 faceColor { get => m_faceColor; set { m_faceColor = value; Changed_(); SetMaterialDirty(); } }
        public Color32 outlineColor { get => m_outlineColor; set { m_outlineColor = value; Changed_(); SetMaterialDirty(); } }
        public float outlineWidth { get => m_outlineWidth; set { m_outlineWidth = value; Changed_(); SetMaterialDirty(); } }

        public override Color color
        {
            get => base.color;
            set
            {
                if (base.color.Equals(value)) return;
                base.color = value;
                Changed_();
            }
        }

        public float alpha
        {
            get => color.a;
            set { var c = color; c.a = value; color = c; }
        }

        /// <summary>Set by a change of the text or its settings, cleared when the mesh is rebuilt
        /// (at the end of the frame, or by ForceMeshUpdate).</summary>
        public bool havePropertiesChanged
        {
            get => m_havePropertiesChanged;
            set
            {
                m_havePropertiesChanged = value;
                if (value) Track(this);
            }
        }

        private void Changed_() => havePropertiesChanged = true;

        private static void Track(TMP_Text t)
        {
            Changed.Add(t);
            if (_hooked) return;
            _hooked = true;
            Engine.LateFrame += RebuildChanged;
        }

        private static void RebuildChanged()
        {
            if (Changed.Count == 0) return;
            var list = Changed.ToList();
            Changed.Clear();
            foreach (var t in list)
                if (UnityEngine.Object.IsAlive(t) && t.isActiveAndEnabled)
                    t.m_havePropertiesChanged = false;
                else if (UnityEngine.Object.IsAlive(t))
                    Changed.Add(t);
        }

        /// <summary>The text as shown: rich-text tags removed, case styles applied.</summary>
        public string GetParsedText()
        {
            var s = m_isRichText ? TextMetrics.StripTags(m_text) : m_text ?? "";
            if (m_parseCtrlCharacters) s = s.Replace("\\n", "\n").Replace("\\t", "\t");
            if ((m_fontStyle & FontStyles.UpperCase) != 0 || (m_fontStyle & FontStyles.SmallCaps) != 0) s = s.ToUpperInvariant();
            else if ((m_fontStyle & FontStyles.LowerCase) != 0) s = s.ToLowerInvariant();
            return s;
        }

        public TMP_TextInfo textInfo
        {
            get
            {
                var parsed = GetParsedText();
                if (m_textInfo == null) m_textInfo = new TMP_TextInfo(this);
                if (m_textInfoFor != parsed)
                {
                    m_textInfo.Fill(parsed, this);
                    m_textInfoFor = parsed;
                }
                return m_textInfo;
            }
        }

        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            if (forceTextReparsing) m_textInfoFor = null;
            var info = textInfo;
            m_havePropertiesChanged = false;
        }

        public TMP_TextInfo GetTextInfo(string text)
        {
            var info = new TMP_TextInfo(this);
            info.Fill(m_isRichText ? TextMetrics.StripTags(text) : text ?? "", this);
            return info;
        }

        public bool isTextOverflowing
        {
            get
            {
                if (rectTransform == null) return false;
                var size = rectTransform.rect.size;
                return preferredWidth > size.x + 0.01f && !m_enableWordWrapping || preferredHeight > size.y + 0.01f;
            }
        }

        public float renderedWidth => Mathf.Min(preferredWidth, rectTransform != null ? rectTransform.rect.width : preferredWidth);
        public float renderedHeight => Mathf.Min(preferredHeight, rectTransform != null ? rectTransform.rect.height : preferredHeight);

        /// <summary>The size the text needs, estimated from its characters and font size.</summary>
        public virtual float preferredWidth => TextMetrics.Width(GetParsedText(), m_fontSize, false) + m_margin.x + m_margin.z;
        public virtual float preferredHeight =>
            TextMetrics.Height(GetParsedText(), m_fontSize, 1f + m_lineSpacing / 100f, false) + m_margin.y + m_margin.w;

        public Vector2 GetPreferredValues() => new Vector2(preferredWidth, preferredHeight);

        public Vector2 GetPreferredValues(string text) =>
            new Vector2(TextMetrics.Width(text, m_fontSize, m_isRichText), TextMetrics.Height(text, m_fontSize, 1f + m_lineSpacing / 100f, m_isRichText));

        public Vector2 GetPreferredValues(float width, float height) => GetPreferredValues();

        public Vector2 GetRenderedValues() => new Vector2(renderedWidth, renderedHeight);

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0f;
        public virtual float flexibleWidth => -1f;
        public virtual float minHeight => 0f;
        public virtual float flexibleHeight => -1f;
        public virtual int layoutPriority => 0;

        public virtual void UpdateMeshPadding() { }
        public virtual void UpdateVertexData() { }
        public virtual void ClearMesh() { }

        protected override void OnEnable()
        {
            base.OnEnable();
            Changed_();
        }

        public override string ToString() => $"{name} ({GetType().Name}): {m_text}";
    }

    /// <summary>TMP text on a canvas.</summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public class TextMeshProUGUI : TMP_Text
    {
        public override Material materialForRendering => fontSharedMaterial;
    }

    /// <summary>TMP text in the 3D world.</summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMeshPro : TMP_Text
    {
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private int m_SortingLayerID;

        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public int sortingLayerID { get => m_SortingLayerID; set => m_SortingLayerID = value; }
        public Renderer renderer => GetComponent<Renderer>();
    }
}
