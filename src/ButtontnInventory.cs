/*
 * Pairs a display name with a parameterless callback; both are set by the constructor and stay
 * writable afterwards.
 */
using System;

public class ButtontnInventory : IButtonInventory
{
    public ButtontnInventory(string actionName, Action action)
    {
        ActionName = actionName;
        Action = action;
    }

    public Action Action { get; set; }
    public string ActionName { get; set; }
}
