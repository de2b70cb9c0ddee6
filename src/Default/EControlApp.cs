/*
 * App control choices: repeat, exit to the main menu, or exit the application.
 */
namespace Default {
    public enum EControlApp
    {
        Repeat,
        ExitToMainMenu,
        ExitFromApp
    }
}
