/*
 * Names the three control kinds an inventory action can use: button, slider or toggle.
 */
using UnityEngine;

public enum EInventoryActionType
{
    Button,
    Slider,
    Toggle,
}
