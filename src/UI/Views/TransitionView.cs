/*
 * An empty view subclass that adds nothing to View.
 */
namespace UI.Views
{
    public class TransitionView : View { }
}
