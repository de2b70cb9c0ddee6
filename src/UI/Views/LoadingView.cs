/*
 * A loading view that exposes its TextMeshPro label so other code can set it.
 */
using TMPro;

namespace UI.Views
{
    public class LoadingView : View
    {
        public TextMeshProUGUI textMeshProUgui;
    }
}
