using System;

/// <summary>
/// Menu action shown as a slider: names[0] is the caption and names[1] the unit after the value;
/// the callback receives each new value.
/// </summary>
public class SliderItemFactory : IItemAction
{
    public SliderItemFactory(string[] actionName, Action<float> action, SliderSettings settings)
    {
        Slider = new SliderInventory(actionName, action, settings);
    }

    public EInventoryActionType Type => EInventoryActionType.Slider;
    public IButtonInventory Button => null;
    public ISliderInventory Slider { get; }
    public IToggleInventory Toggle => null;
}
