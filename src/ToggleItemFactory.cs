using System;

/// <summary>
/// Menu action shown as an on/off switch: names[0] is shown when off and names[1] when on; the
/// callback receives each new state.
/// </summary>
public class ToggleItemFactory : IItemAction
{
    public ToggleItemFactory(string[] actionName, Action<bool> action, bool state)
    {
        Toggle = new ToggleInventory(actionName, action, state);
    }

    public EInventoryActionType Type => EInventoryActionType.Toggle;
    public IButtonInventory Button => null;
    public ISliderInventory Slider => null;
    public IToggleInventory Toggle { get; }
}
