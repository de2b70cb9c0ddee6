/*
 * Contract for one entry of an item's action menu: its control kind and the matching button,
 * slider or toggle description (the other two are null).
 */
public interface IItemAction
{
    EInventoryActionType Type { get; }
    IButtonInventory Button { get; }
    ISliderInventory Slider { get; }
    IToggleInventory Toggle { get; }
}
