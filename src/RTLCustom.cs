/*
 * Switches a TextMeshPro label to right-aligned, right-to-left text whenever it holds any
 * character in the Hebrew-to-Arabic range, and back to the label's starting alignment otherwise.
 * Start records that alignment, and Update checks again whenever the text or its properties
 * change.
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class RTLCustom : MonoBehaviour
{
    private TextMeshProUGUI _textMeshPro;
    private TextAlignmentOptions _defAlignment;
    private string _prevText;

    void Start()
    {
        _textMeshPro = GetComponent<TextMeshProUGUI>();
        
        // Recorded once, so it is the alignment that non-RTL text falls back to later.
        _defAlignment = _textMeshPro.alignment;
        _prevText = _textMeshPro.text;
        
        UpdateText();
    }

    void Update()
    {
        if (_textMeshPro.havePropertiesChanged || !string.Equals(_textMeshPro.text, _prevText))
        {
            UpdateText();
            _prevText = _textMeshPro.text;
        }
    }

    public void UpdateText()
    {
        // Empty or null text leaves both alignment and direction as they are.
        if (string.IsNullOrEmpty(_textMeshPro.text))
        {
            return;
        }  

        // Check if it's Arabic/RTL language by checking if any character in the string is RTL
        if (IsAnyCharacterRTL(_textMeshPro.text))
        {
            _textMeshPro.alignment = TextAlignmentOptions.MidlineRight;
            _textMeshPro.isRightToLeftText = true;
        }
        else
        {
            _textMeshPro.alignment = _defAlignment;
            _textMeshPro.isRightToLeftText = false;
        }
    }
    
    public bool IsAnyCharacterRTL(string s)
    {
        foreach(char c in s.ToCharArray())
        {
            // Hebrew Unicode Range : 0590-05FF
            // Arabic Unicode Range : 0600-06FF
            if (c >= 1488 && c <= 1791)
            {
                return true;
            }
        }

        return false;
    }
}
