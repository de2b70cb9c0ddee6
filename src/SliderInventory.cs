/*
 * Bundles an array of action names, a float callback and slider settings, all taken from the
 * constructor and writable afterwards.
 */
using System;

public class SliderInventory : ISliderInventory
{
    public SliderInventory(string[] actionName, Action<float> action, SliderSettings settings)
    {
        ActionName = actionName;
        Action = action;
        Settings = settings;
    }

    public string[] ActionName { get; set; }
    public Action<float> Action { get; set; }
    public SliderSettings Settings { get; set; }
}
