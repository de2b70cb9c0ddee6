/*
 * Contract pairing an inventory button's action name with its parameterless callback, both
 * settable.
 */
using System;
using UnityEngine;

public interface IButtonInventory
{
    string ActionName { get; set; }
    Action Action { get; set; }
}
