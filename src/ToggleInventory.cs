using System;

/// <summary>
/// Holds toggle labels, the state the toggle starts in, and the callback that receives the bool
/// value.
/// </summary>
public class ToggleInventory : IToggleInventory
{
    public ToggleInventory(string[] actionName, Action<bool> action, bool state)
    {
        ActionName = actionName;
        Action = action;
        State = state;
    }

    public string[] ActionName { get; set; }
    public bool State { get; set; }
    public Action<bool> Action { get; set; }
}
