/*
 * The update found by the last version check: its version and its Windows download link. Empty
 * until a check has set them.
 */
namespace Core.Activation
{
    public static class AppSettings
    {
        public static string updateVersion = "";
        public static string updateUrlWin = "";
    }
}
