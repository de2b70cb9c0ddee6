// Stand-in for the engine's text entry and option list controls (UnityEngine.UI): InputField
// and Dropdown. InputField keeps its text, applies its content type (validation per typed
// character, the character limit, single/multi line), shows the text (or asterisks for a
// password) on its text component and hides the placeholder when there is text; it fires
// onValueChanged on every change, onSubmit on Return and onEndEdit when editing ends. Typing
// comes from the player through TypeText. Dropdown keeps its options and chosen index, shows the
// chosen option on its caption and fires onValueChanged on a change.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>The character rules of the text inputs (shared by InputField and TMP_InputField).</summary>
    public enum TextInputValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress, Digit, Regex, Custom }

    /// <summary>Checks typed characters against the input's rule: the character to insert, or '\0' to refuse it.</summary>
    public static class TextInputRules
    {
        private const string EmailSpecials = "!#$%&'*+-/=?^_`{|}~";

        public static char Validate(TextInputValidation rule, string text, int pos, char ch, string regex = null)
        {
            text = text ?? "";
            pos = Mathf.Clamp(pos, 0, text.Length);
            switch (rule)
            {
                case TextInputValidation.None:
                case TextInputValidation.Custom:
                    return ch;
                case TextInputValidation.Digit:
                    return ch >= '0' && ch <= '9' ? ch : '\0';
                case TextInputValidation.Integer:
                case TextInputValidation.Decimal:
                {
                    // A sign only at the start (and only one); digits not in front of a sign.
                    var signAtStart = text.Length > 0 && text[0] == '-';
                    if (ch == '-') return pos == 0 && !signAtStart ? ch : '\0';
                    if (signAtStart && pos == 0) return '\0';
                    if (ch >= '0' && ch <= '9') return ch;
                    if (rule == TextInputValidation.Decimal && (ch == '.' || ch == ',') &&
                        text.IndexOf('.') < 0 && text.IndexOf(',') < 0)
                        return ch;
                    return '\0';
                }
                case TextInputValidation.Alphanumeric:
                    return ch >= 'A' && ch <= 'Z' || ch >= 'a' && ch <= 'z' || ch >= '0' && ch <= '9' ? ch : '\0';
                case TextInputValidation.Name:
                {
                    // Letters, with single spaces or apostrophes between words; each word capitalized.
                    var prev = pos > 0 ? text[pos - 1] : ' ';
                    if (char.IsLetter(ch))
                    {
                        if (prev == ' ' || pos == 0) return char.ToUpperInvariant(ch);
                        return prev == '\'' ? ch : char.ToLowerInvariant(ch);
                    }
                    if (ch == '\'')
                        return pos > 0 && prev != ' ' && prev != '\'' && !text.Contains("'") ? ch : '\0';
                    if (ch == ' ')
                        return pos > 0 && prev != ' ' && prev != '\'' ? ch : '\0';
                    return '\0';
                }
                case TextInputValidation.EmailAddress:
                {
                    if (ch >= 'A' && ch <= 'Z' || ch >= 'a' && ch <= 'z' || ch >= '0' && ch <= '9') return ch;
                    if (ch == '@') return text.IndexOf('@') < 0 ? ch : '\0';
                    if (EmailSpecials.IndexOf(ch) >= 0) return ch;
                    if (ch == '.')
                    {
                        var before = pos > 0 ? text[pos - 1] : ' ';
                        var after = pos < text.Length ? text[pos] : '\n';
                        return before != '.' && after != '.' ? ch : '\0';
                    }
                    return '\0';
                }
                case TextInputValidation.Regex:
                    return string.IsNullOrEmpty(regex) || Regex.IsMatch(ch.ToString(), regex) ? ch : '\0';
                default:
                    return ch;
            }
        }

        /// <summary>A value set by code: no NUL characters, one line for a single-line input, cut to the limit.</summary>
        public static string Clean(string value, bool multiLine, int characterLimit)
        {
            value = (value ?? "").Replace("\0", "");
            if (!multiLine) value = value.Replace("\r", "").Replace("\n", "");
            if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
            return value;
        }

        public static string Mask(string text, char asterisk) => new string(asterisk, (text ?? "").Length);
    }

    /// <summary>A single or multi line text entry.</summary>
    public class InputField : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler, IUpdateSelectedHandler,
        ILayoutElement
    {
        public enum ContentType
        {
            Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom
        }

        public enum InputType { Standard, AutoCorrect, Password }
        public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class EndEditEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] private ContentType m_ContentType = ContentType.Standard;
        [SerializeField] private InputType m_InputType = InputType.Standard;
        [SerializeField] private char m_AsteriskChar = '*';
        [SerializeField] private LineType m_LineType = LineType.SingleLine;
        [SerializeField] private bool m_HideMobileInput;
        [SerializeField] private CharacterValidation m_CharacterValidation = CharacterValidation.None;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private Color m_CaretColor = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f);
        [SerializeField] private bool m_CustomCaretColor;
        [SerializeField] private Color m_SelectionColor = new Color(168f / 255f, 206f / 255f, 255f / 255f, 192f / 255f);
        [SerializeField] protected string m_Text = "";
        [SerializeField] private float m_CaretBlinkRate = 0.85f;
        [SerializeField] private int m_CaretWidth = 1;
        [SerializeField] private bool m_ReadOnly;

        [NonSerialized] private OnValidateInput m_OnValidateInput;
        [NonSerialized] private bool m_Focused;
        [NonSerialized] private bool m_WasCanceled;
        [NonSerialized] private string m_OriginalText = "";
        [NonSerialized] private int m_CaretPosition;
        [NonSerialized] private int m_SelectPosition;

        public Text textComponent { get => m_TextComponent; set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get => m_Placeholder; set { m_Placeholder = value; UpdateLabel(); } }
        public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public OnValidateInput onValidateInput { get => m_OnValidateInput; set => m_OnValidateInput = value; }
        public bool shouldHideMobileInput { get => m_HideMobileInput; set => m_HideMobileInput = value; }
        public Color caretColor { get => m_CustomCaretColor ? m_CaretColor : textComponent != null ? textComponent.color : m_CaretColor; set => m_CaretColor = value; }
        public bool customCaretColor { get => m_CustomCaretColor; set => m_CustomCaretColor = value; }
        public Color selectionColor { get => m_SelectionColor; set => m_SelectionColor = value; }
        public float caretBlinkRate { get => m_CaretBlinkRate; set => m_CaretBlinkRate = value; }
        public int caretWidth { get => m_CaretWidth; set => m_CaretWidth = value; }
        public bool readOnly { get => m_ReadOnly; set => m_ReadOnly = value; }
        public bool isFocused => m_Focused;
        public bool wasCanceled => m_WasCanceled;
        public bool multiLine => m_LineType == LineType.MultiLineNewline || m_LineType == LineType.MultiLineSubmit;
        public char asteriskChar { get => m_AsteriskChar; set { m_AsteriskChar = value; UpdateLabel(); } }

        public int characterLimit
        {
            get => m_CharacterLimit;
            set { m_CharacterLimit = Math.Max(0, value); UpdateLabel(); }
        }

        public ContentType contentType
        {
            get => m_ContentType;
            set { m_ContentType = value; EnforceContentType(); }
        }

        public LineType lineType
        {
            get => m_LineType;
            set
            {
                m_LineType = value;
                SetToCustomIfContentTypeIsNot(ContentType.Standard, ContentType.Autocorrected);
            }
        }

        public InputType inputType
        {
            get => m_InputType;
            set { m_InputType = value; SetToCustom(); UpdateLabel(); }
        }

        public CharacterValidation characterValidation
        {
            get => m_CharacterValidation;
            set { m_CharacterValidation = value; SetToCustom(); }
        }

        public int caretPosition
        {
            get => m_CaretPosition;
            set { m_CaretPosition = m_SelectPosition = Mathf.Clamp(value, 0, text.Length); }
        }

        public int selectionAnchorPosition { get => m_CaretPosition; set => m_CaretPosition = Mathf.Clamp(value, 0, text.Length); }
        public int selectionFocusPosition { get => m_SelectPosition; set => m_SelectPosition = Mathf.Clamp(value, 0, text.Length); }

        public string text
        {
            get => m_Text ?? "";
            set => SetText(value, true);
        }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        /// <summary>What the text component shows: the text, or asterisks for a password.</summary>
        public string shownText => m_InputType == InputType.Password ? TextInputRules.Mask(text, m_AsteriskChar) : text;

        private TextInputValidation Rule
        {
            get
            {
                switch (m_CharacterValidation)
                {
                    case CharacterValidation.Integer: return TextInputValidation.Integer;
                    case CharacterValidation.Decimal: return TextInputValidation.Decimal;
                    case CharacterValidation.Alphanumeric: return TextInputValidation.Alphanumeric;
                    case CharacterValidation.Name: return TextInputValidation.Name;
                    case CharacterValidation.EmailAddress: return TextInputValidation.EmailAddress;
                    default: return TextInputValidation.None;
                }
            }
        }

        protected virtual void SetText(string value, bool sendCallback)
        {
            value = value ?? "";
            if (text == value) return;
            var cleaned = TextInputRules.Clean(value, multiLine, 0);
            if (m_CharacterValidation != CharacterValidation.None)
            {
                var sb = new StringBuilder();
                foreach (var c in cleaned)
                {
                    var v = TextInputRules.Validate(Rule, sb.ToString(), sb.Length, c);
                    if (v != '\0') sb.Append(v);
                }
                cleaned = sb.ToString();
            }
            if (m_CharacterLimit > 0 && cleaned.Length > m_CharacterLimit) cleaned = cleaned.Substring(0, m_CharacterLimit);
            m_Text = cleaned;
            m_CaretPosition = Mathf.Clamp(m_CaretPosition, 0, m_Text.Length);
            m_SelectPosition = Mathf.Clamp(m_SelectPosition, 0, m_Text.Length);
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
            UpdateLabel();
        }

        // The content type sets the line type, input type and validation it stands for.
        private void EnforceContentType()
        {
            switch (m_ContentType)
            {
                case ContentType.Standard:
                    m_InputType = InputType.Standard;
                    m_CharacterValidation = CharacterValidation.None;
                    break;
                case ContentType.Autocorrected:
                    m_InputType = InputType.AutoCorrect;
                    m_CharacterValidation = CharacterValidation.None;
                    break;
                case ContentType.IntegerNumber:
                    m_LineType = LineType.SingleLine;
                    m_InputType = InputType.Standard;
                    m_CharacterValidation = CharacterValidation.Integer;
                    break;
                case ContentType.DecimalNumber:
                    m_LineType = LineType.SingleLine;
                    m_InputType = InputType.Standard;
                    m_CharacterValidation = CharacterValidation.Decimal;
                    break;
                case ContentType.Alphanumeric:
                    m_LineType = LineType.SingleLine;
                    m_InputType = InputType.Standard;
                    m_CharacterValidation = CharacterValidation.Alphanumeric;
                    break;
                case ContentType.Name:
                    m_LineType = LineType.SingleLine;
                    m_InputType = InputType.Standard;
                    m_CharacterValidation = CharacterValidation.Name;
                    break;
                case ContentType.EmailAddress:
                    m_LineType = LineType.SingleLine;
                    m_InputType = InputType.Standard;
                    m_CharacterValidation = CharacterValidation.EmailAddress;
                    break;
                case ContentType.Password:
                    m_LineType = LineType.SingleLine;
                    m_InputType = InputType.Password;
                    m_CharacterValidation = CharacterValidation.None;
                    break;
                case ContentType.Pin:
                    m_LineType = LineType.SingleLine;
                    m_InputType = InputType.Password;
                    m_CharacterValidation = CharacterValidation.Integer;
                    break;
            }
            UpdateLabel();
        }

        private void SetToCustomIfContentTypeIsNot(params ContentType[] allowed)
        {
            if (m_ContentType == ContentType.Custom) return;
            if (!allowed.Contains(m_ContentType)) m_ContentType = ContentType.Custom;
        }

        private void SetToCustom() => m_ContentType = ContentType.Custom;

        /// <summary>Shows the text on the text component and the placeholder when there is none.</summary>
        protected void UpdateLabel()
        {
            if (m_TextComponent != null) m_TextComponent.text = shownText;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(text);
        }

        public void ForceLabelUpdate() => UpdateLabel();

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Text == null) m_Text = "";
            if (m_ContentType != ContentType.Custom) EnforceContentType();
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            m_Focused = false;
            base.OnDisable();
        }

        // --- editing, as the user does it ------------------------------------------------------

        /// <summary>Starts editing: the caret goes to the end, Escape would bring back the present text.</summary>
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable() || m_Focused) return;
            m_Focused = true;
            m_WasCanceled = false;
            m_OriginalText = text;
            m_CaretPosition = m_SelectPosition = text.Length;
        }

        /// <summary>Ends editing (restoring the text when cancelled) and fires onEndEdit.</summary>
        public void DeactivateInputField()
        {
            if (!m_Focused) return;
            m_Focused = false;
            if (m_WasCanceled) text = m_OriginalText;
            m_CaretPosition = m_SelectPosition = 0;
            m_OnEndEdit.Invoke(text);
        }

        public void SelectAll()
        {
            m_CaretPosition = text.Length;
            m_SelectPosition = 0;
        }

        public void MoveTextEnd(bool shift)
        {
            m_CaretPosition = text.Length;
            if (!shift) m_SelectPosition = m_CaretPosition;
        }

        public void MoveTextStart(bool shift)
        {
            m_CaretPosition = 0;
            if (!shift) m_SelectPosition = 0;
        }

        /// <summary>Types characters at the caret as the keyboard would ('\b' deletes backwards,
        /// Return submits a single-line field, Escape cancels). Starts editing if needed.</summary>
        public void TypeText(string input)
        {
            if (!IsActive() || !IsInteractable()) return;
            ActivateInputField();
            if (!m_Focused) return;
            foreach (var c in input ?? "")
            {
                if (!m_Focused) break;
                switch (c)
                {
                    case '\x1b':
                        m_WasCanceled = true;
                        DeactivateInputField();
                        continue;
                    case '\b':
                        if (!m_ReadOnly) Backspace();
                        continue;
                    case '\r':
                    case '\n':
                        if (m_LineType != LineType.MultiLineNewline)
                        {
                            m_OnSubmit.Invoke(text);
                            DeactivateInputField();
                            continue;
                        }
                        break;
                }
                if (m_ReadOnly) continue;
                Insert(c);
            }
        }

        private void DeleteSelection()
        {
            var start = Math.Min(m_CaretPosition, m_SelectPosition);
            var end = Math.Max(m_CaretPosition, m_SelectPosition);
            if (start == end) return;
            m_Text = text.Remove(start, end - start);
            m_CaretPosition = m_SelectPosition = start;
        }

        private void Backspace()
        {
            if (m_CaretPosition != m_SelectPosition) DeleteSelection();
            else if (m_CaretPosition > 0)
            {
                m_Text = text.Remove(m_CaretPosition - 1, 1);
                m_CaretPosition = m_SelectPosition = m_CaretPosition - 1;
            }
            else return;
            m_OnValueChanged.Invoke(text);
            UpdateLabel();
        }

        private void Insert(char c)
        {
            var selected = Math.Abs(m_CaretPosition - m_SelectPosition);
            if (m_CharacterLimit > 0 && text.Length - selected >= m_CharacterLimit) return;
            var pos = Math.Min(m_CaretPosition, m_SelectPosition);
            var without = text.Remove(pos, selected);
            var v = m_OnValidateInput != null ? m_OnValidateInput(without, pos, c) : TextInputRules.Validate(Rule, without, pos, c);
            if (v == '\0') return;
            m_Text = without.Insert(pos, v.ToString());
            m_CaretPosition = m_SelectPosition = pos + 1;
            m_OnValueChanged.Invoke(text);
            UpdateLabel();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            ActivateInputField();
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            ActivateInputField();
        }

        public virtual void OnCancel(BaseEventData eventData)
        {
            if (!m_Focused) return;
            m_WasCanceled = true;
            DeactivateInputField();
        }

        public virtual void OnUpdateSelected(BaseEventData eventData) { }

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0;
        public virtual float preferredWidth => m_TextComponent != null ? m_TextComponent.preferredWidth : 0;
        public virtual float flexibleWidth => -1;
        public virtual float minHeight => 0;
        public virtual float preferredHeight => m_TextComponent != null ? m_TextComponent.preferredHeight : 0;
        public virtual float flexibleHeight => -1;
        public virtual int layoutPriority => 1;
    }

    /// <summary>A list of options of which one is chosen; the caption shows the chosen one.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;
            [SerializeField] private Sprite m_Image;

            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public OptionData(Sprite image) { m_Image = image; }
            public OptionData(string text, Sprite image) { m_Text = text; m_Image = image; }

            public string text { get => m_Text; set => m_Text = value; }
            public Sprite image { get => m_Image; set => m_Image = value; }
        }

        [Serializable]
        public class OptionDataList
        {
            [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
            public List<OptionData> options { get => m_Options ?? (m_Options = new List<OptionData>()); set => m_Options = value; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private RectTransform m_Template;
        [SerializeField] private Text m_CaptionText;
        [SerializeField] private Image m_CaptionImage;
        [SerializeField] private Text m_ItemText;
        [SerializeField] private Image m_ItemImage;
        [SerializeField] private int m_Value;
        [SerializeField] private OptionDataList m_Options = new OptionDataList();
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();
        [SerializeField] private float m_AlphaFadeSpeed = 0.15f;

        [NonSerialized] private bool m_Expanded;

        public RectTransform template { get => m_Template; set => m_Template = value; }
        public Text captionText { get => m_CaptionText; set { m_CaptionText = value; RefreshShownValue(); } }
        public Image captionImage { get => m_CaptionImage; set { m_CaptionImage = value; RefreshShownValue(); } }
        public Text itemText { get => m_ItemText; set => m_ItemText = value; }
        public Image itemImage { get => m_ItemImage; set => m_ItemImage = value; }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public float alphaFadeSpeed { get => m_AlphaFadeSpeed; set => m_AlphaFadeSpeed = value; }

        private OptionDataList OptionList => m_Options ?? (m_Options = new OptionDataList());

        public List<OptionData> options
        {
            get => OptionList.options;
            set
            {
                OptionList.options = value;
                RefreshShownValue();
            }
        }

        public int value
        {
            get => m_Value;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(int input) => Set(input, false);

        /// <summary>Whether the list of options is open.</summary>
        public bool IsExpanded => m_Expanded;

        /// <summary>The text of the chosen option ("" when there is none).</summary>
        public string selectedText => m_Value >= 0 && m_Value < options.Count ? options[m_Value].text ?? "" : "";

        private void Set(int input, bool sendCallback)
        {
            if (input == m_Value || options.Count == 0) return;
            m_Value = Mathf.Clamp(input, 0, options.Count - 1);
            RefreshShownValue();
            if (sendCallback) m_OnValueChanged.Invoke(m_Value);
        }

        /// <summary>Shows the chosen option's text and image on the caption.</summary>
        public void RefreshShownValue()
        {
            var data = m_Value >= 0 && m_Value < options.Count ? options[m_Value] : new OptionData();
            if (m_CaptionText != null) m_CaptionText.text = data.text ?? "";
            if (m_CaptionImage != null)
            {
                m_CaptionImage.sprite = data.image;
                m_CaptionImage.enabled = m_CaptionImage.sprite != null;
            }
        }

        public void AddOptions(List<OptionData> list)
        {
            options.AddRange(list);
            RefreshShownValue();
        }

        public void AddOptions(List<string> list)
        {
            options.AddRange(list.Select(s => new OptionData(s)));
            RefreshShownValue();
        }

        public void AddOptions(List<Sprite> list)
        {
            options.AddRange(list.Select(s => new OptionData(s)));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        protected override void Awake()
        {
            base.Awake();
            if (m_Template != null) m_Template.gameObject.SetActive(false);
        }

        protected override void Start()
        {
            base.Start();
            RefreshShownValue();
        }

        protected override void OnDisable()
        {
            m_Expanded = false;
            base.OnDisable();
        }

        /// <summary>Opens the list of options.</summary>
        public void Show()
        {
            if (!IsActive() || !IsInteractable() || m_Expanded) return;
            m_Expanded = true;
        }

        /// <summary>Closes the list of options.</summary>
        public void Hide() => m_Expanded = false;

        /// <summary>Picks an option from the open list, as a click on it does: the value changes and the list closes.</summary>
        public void SelectOption(int index)
        {
            if (!IsActive() || !IsInteractable()) return;
            value = index;
            Hide();
        }

        public virtual void OnPointerClick(PointerEventData eventData) => Show();
        public virtual void OnSubmit(BaseEventData eventData) => Show();
        public virtual void OnCancel(BaseEventData eventData) => Hide();
    }
}
