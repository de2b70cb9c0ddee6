// Stand-in for the engine's text input field (UnityEngine.UI.InputField), and the editing that the
// TextMeshPro input field shares with it (TextEntry). There is no keyboard: the player types text
// over the whole field, which honours the character limit, fires onValueChanged after each
// character and then onEndEdit.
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
                onValueChanged.Invoke(content);
            }
        }

        /// <summary>The most characters the field takes (0: no limit).</summary>
        public int characterLimit
        {
            get => limit;
            set => limit = Math.Max(0, value);
        }

        /// <summary>The player types text in place of the field's text (only when the field can be
        /// used): character by character up to the limit, then onEndEdit gets the text.</summary>
        internal void Type(string typed)
        {
            if (!Usable) return;
            var built = "";
            foreach (var c in typed)
            {
                if (limit > 0 && built.Length >= limit) break;
                content = built += c;
                onValueChanged.Invoke(content);
            }
            onEndEdit.Invoke(content);
        }
    }

    public class InputField : TextEntry { }
}
