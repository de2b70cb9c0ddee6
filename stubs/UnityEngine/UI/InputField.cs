// Stand-in for the engine's text input field (UnityEngine.UI.InputField), and the editing that the
// TextMeshPro input field shares with it (TextEntry). There is no keyboard: the player activates
// the field, selects all, types text (which replaces the selection, honours the character limit
// and fires onValueChanged after each change) and deactivates it, which fires onEndEdit.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>A field holding one line of text that the user edits.</summary>
    public abstract class TextEntry : Selectable
    {
        [SerializeField] private string content = "";
        [SerializeField] private int limit;
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();

        // While editing: the caret, and the selection, which runs from selectionStart to the caret.
        [NonSerialized] private bool editing;
        [NonSerialized] private int caret, selectionStart;

        /// <summary>The text; a longer one than the character limit is cut to it.</summary>
        public string text
        {
            get => content;
            set
            {
                var input = value ?? "";
                if (limit > 0 && input.Length > limit) input = input.Substring(0, limit);
                if (input == content) return;
                content = input;
                caret = selectionStart = Math.Min(caret, content.Length);
                onValueChanged.Invoke(content);
            }
        }

        /// <summary>The most characters the field takes (0: no limit).</summary>
        public int characterLimit
        {
            get => limit;
            set => limit = Math.Max(0, value);
        }

        /// <summary>Starts editing, with the caret at the end (only when the field can be used).</summary>
        public void ActivateInputField()
        {
            if (editing || !Usable) return;
            editing = true;
            caret = selectionStart = content.Length;
        }

        public void SelectAll()
        {
            if (!editing) return;
            selectionStart = 0;
            caret = content.Length;
        }

        /// <summary>Types the characters at the caret, each replacing the selection; past the limit they are dropped.</summary>
        public void TypeText(string typed)
        {
            if (!editing || typed == null) return;
            foreach (var c in typed)
            {
                var from = Math.Min(caret, selectionStart);
                var rest = content.Remove(from, Math.Abs(caret - selectionStart));
                if (limit > 0 && rest.Length >= limit) continue;
                content = rest.Insert(from, c.ToString());
                caret = selectionStart = from + 1;
                onValueChanged.Invoke(content);
            }
        }

        /// <summary>Ends editing: onEndEdit gets the text.</summary>
        public void DeactivateInputField()
        {
            if (!editing) return;
            editing = false;
            caret = selectionStart = 0;
            onEndEdit.Invoke(content);
        }

        private void OnDisable() => DeactivateInputField();
    }

    public class InputField : TextEntry { }
}
