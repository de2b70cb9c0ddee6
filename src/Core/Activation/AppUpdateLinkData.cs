/*
 * One entry of the "download" list in the version server's reply: a version, its download link
 * and the kind of link (for example "windows_final" or "url_win").
 */
namespace Core.Activation
{
    public class AppUpdateLinkData
    {
        public string version;
        public string link;
        public string linkType;
    }
}
