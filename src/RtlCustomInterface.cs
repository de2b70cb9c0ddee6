/*
 * Watches a TextMeshPro text for right-to-left characters and rewrites it for display when it
 * finds any. Start records the default alignment and the text, then Update re-runs UpdateText
 * whenever the text differs from the last processed value. In RTL text the sub tags are rewritten
 * with any spaces beside them removed, and the result goes through ArabicFixer.Fix. Otherwise the
 * default alignment is restored. Two static flags record whether the last detected script was
 * Arabic or Hebrew.
 */
using System.Text;
using ArabicSupport;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class RtlCustomInterface : MonoBehaviour
{
    private TextMeshProUGUI _textMeshPro;
    private TextAlignmentOptions _defAlignment;
    private string _prevText;
    public static bool isHebrew;
    public static bool isArabic;

    private void Start()
    {
        // The flags are static, so every instance shares them, and the last check to find a match
        // sets them.
        isHebrew = false;
        isArabic = false;
        _textMeshPro = GetComponent<TextMeshProUGUI>();
        _defAlignment = _textMeshPro.alignment;
        _prevText = _textMeshPro.text;

        UpdateText();
    }

    private void Update()
    {
        // Plain string comparison each frame. _prevText is updated only after RTL rewriting, so
        // the rewritten text itself does not trigger another pass.
        if (!string.Equals(_textMeshPro.text, _prevText))
        {
            UpdateText();
        }
    }

    public void UpdateText()
    {
        if (string.IsNullOrEmpty(_textMeshPro.text))
        {
            return;
        }

        if (IsAnyCharacterRTL(_textMeshPro.text))
        {
            var builder = new StringBuilder(_textMeshPro.text);

            // The spaced forms are replaced before the bare ones so that, for example, "a <sub> b"
            // becomes "a>sub<b" rather than leaving the spaces behind.
            builder.Replace(" <sub> ", ">sub<");
            builder.Replace(" </sub> ", ">/sub<");
            builder.Replace(" <sub>", ">sub<");
            builder.Replace(" </sub>", ">/sub<");
            builder.Replace("<sub> ", ">sub<");
            builder.Replace("</sub> ", ">/sub<");
            builder.Replace("<sub>", ">sub<");
            builder.Replace("</sub>", ">/sub<");

            _textMeshPro.text = builder.ToString();

            _textMeshPro.text = ArabicFixer.Fix(_textMeshPro.text, true, false);
            _prevText = _textMeshPro.text;
        }
        else
        {
            // Only the non-RTL branch touches alignment, restoring the value recorded in Start.
            _textMeshPro.alignment = _defAlignment;
        }
    }

    public bool IsAnyCharacterRTL(string s)
    {
        var sArr = s.ToCharArray(); //Check while typing
        foreach (var c in sArr)
        {
            // Arabic.
            if (c >= '\u0600' && c <= '\u06FF')
            {
                isHebrew = false;
                isArabic = true;
                return true;
            }

            // Hebrew.
            if (c >= '\u05D0' && c <= '\u06FF')
            {
                isHebrew = true;
                isArabic = false;
                return true;
            }
        }

        return false;
    }
}
