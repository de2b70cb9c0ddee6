// Stand-in for the TextMeshPro input field and dropdown (namespace TMPro). The editing is shared
// with the engine's own InputField stand-in (TextEntry); the dropdown keeps its options and the
// chosen index, and shows the chosen option's text in its caption, a TextMeshPro text.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : TextEntry { }

    public class TMP_Dropdown : Selectable
    {
        /// <summary>One choice of the dropdown.</summary>
        [Serializable]
        public class OptionData
        {
            public string text;

            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        [SerializeField] private List<OptionData> choices = new List<OptionData>();
        [SerializeField] private int chosen;
        public TMP_Text captionText;
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();

        public List<OptionData> options
        {
            get => choices ?? (choices = new List<OptionData>());
            set
            {
                choices = value ?? new List<OptionData>();
                ShowCaption();
            }
        }

        /// <summary>The index of the chosen option, kept within the options.</summary>
        public int value
        {
            get => chosen;
            set
            {
                var v = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
                if (v == chosen) return;
                chosen = v;
                ShowCaption();
                onValueChanged.Invoke(v);
            }
        }

        // Puts the chosen option's text in the caption.
        private void ShowCaption()
        {
            if (captionText != null)
                captionText.text = chosen >= 0 && chosen < options.Count ? options[chosen]?.text ?? "" : "";
        }
    }
}
