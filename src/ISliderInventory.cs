/*
 * Contract for a slider inventory action: an array of names, a float callback and SliderSettings.
 */
using System;
using UnityEngine;

public interface ISliderInventory
{
    string[] ActionName { get; set; }
    Action<float> Action { get; set; }
    SliderSettings Settings { get; set; }
}
