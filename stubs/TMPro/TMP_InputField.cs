// Stand-in for the TextMeshPro input field and dropdown (namespace TMPro). The editing and the
// choice logic are shared with the engine's own InputField and Dropdown stand-ins (TextEntry,
// DropdownControl); the dropdown's caption is a TextMeshPro text.
using System;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : TextEntry { }

    public class TMP_Dropdown : DropdownControl<TMP_Dropdown.OptionData>
    {
        [Serializable]
        public class OptionData : DropdownOption
        {
            public OptionData() { }
            public OptionData(string text) : base(text) { }
        }

        public TMP_Text captionText;

        protected override void ShowCaption(string caption)
        {
            if (captionText != null) captionText.text = caption;
        }
    }
}
