/*
 * Contract for a toggle inventory action: an array of names, the current on/off state and a bool
 * callback.
 */
using System;
using UnityEngine;

public interface IToggleInventory
{
    string[] ActionName { get; set; }
    bool State { get; set; }
    Action<bool> Action { get; set; }
}
