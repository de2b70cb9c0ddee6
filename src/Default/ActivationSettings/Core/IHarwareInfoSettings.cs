/*
 * Declares one method that returns hardware information settings as strings.
 */
namespace Default.ActivationSettings.Core
{
    public interface IHarwareInfoSettings
    {
        public string[] GetHarwareInfoSettings();
    }
}
