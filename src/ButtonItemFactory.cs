using System;

/// <summary>
/// Menu action shown as a button: a caption and the callback run when it is clicked.
/// </summary>
public class ButtonItemFactory : IItemAction
{
    public ButtonItemFactory(string actionName, Action action)
    {
        Button = new ButtontnInventory(actionName, action);
    }

    public EInventoryActionType Type => EInventoryActionType.Button;
    public IButtonInventory Button { get; }
    public ISliderInventory Slider => null;
    public IToggleInventory Toggle => null;
}
