/*
 * Navigation mode, either automatic or manual.
 */
namespace UI.Components
{
  public enum NavigationMode { Auto, Manual }
}
