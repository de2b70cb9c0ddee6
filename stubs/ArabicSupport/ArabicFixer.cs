// Stand-in for the right-to-left text fixer (ArabicSupport): it turns text written in logical
// order into the order a left-to-right renderer draws it in. Its own plain rule, line by line: a
// line with right-to-left letters (Arabic or Hebrew script) is reversed, except that runs of
// left-to-right text (Latin letters, digits and the punctuation between them, with the spaces
// inside a run) keep their own order. Brackets are reversed in place, not mirrored; letters are
// not reshaped. Lines with no right-to-left letter are left as they are.
using System.Linq;
using System.Text;

namespace ArabicSupport
{
    public static class ArabicFixer
    {
        /// <summary>The callers keep the vowel marks and the Latin digits (true, false), which is
        /// all this stand-in does.</summary>
        public static string Fix(string str, bool showTashkeel, bool useHinduNumbers)
        {
            if (string.IsNullOrEmpty(str)) return str;
            return string.Join("\n", str.Split('\n').Select(FixLine));
        }

        private static string FixLine(string text)
        {
            if (!text.Any(IsRightToLeft)) return text;

            // Walk from the end: single characters come out reversed, left-to-right runs whole. A
            // run reaches back over left-to-right characters and the spaces between them.
            var result = new StringBuilder(text.Length);
            for (var end = text.Length - 1; end >= 0;)
            {
                var start = end;
                if (IsLeftToRight(text[end]))
                    for (var scan = end - 1; scan >= 0 && (IsLeftToRight(text[scan]) || char.IsWhiteSpace(text[scan])); scan--)
                        if (IsLeftToRight(text[scan])) start = scan;
                result.Append(text, start, end - start + 1);
                end = start - 1;
            }
            return result.ToString();
        }

        private static bool IsRightToLeft(char c) =>
            c >= '\u0590' && c <= '\u08FF' && !(c >= '\u0660' && c <= '\u0669') && !(c >= '\u06F0' && c <= '\u06F9') ||
            c >= '\uFB1D' && c <= '\uFDFF' || c >= '\uFE70' && c <= '\uFEFF';

        private static bool IsLeftToRight(char c) =>
            !IsRightToLeft(c) && !char.IsWhiteSpace(c) && "<>()[]{}".IndexOf(c) < 0;
    }
}
