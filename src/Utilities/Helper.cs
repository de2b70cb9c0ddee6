namespace Utilities
{
    /// <summary>
    /// String helpers used when parsing table and cell ids.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// The text before the first stopAt, or "" when stopAt is not in the text; for example
        /// "3_c2_r1" with "_" gives "3", and "abc" with "=" gives "".
        /// </summary>
        public static string GetUntilOrEmpty(this string text, string stopAt)
        {
            if (!string.IsNullOrEmpty(text))
            {
                int charLocation = text.IndexOf(stopAt, System.StringComparison.Ordinal);

                if (charLocation > 0)
                {
                    return text.Substring(0, charLocation);
                }
            }

            return string.Empty;
        }
    }
}
