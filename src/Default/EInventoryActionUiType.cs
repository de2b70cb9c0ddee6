/*
 * Button, Toggle, Slider; here Toggle and Slider have swapped values compared with
 * EInventoryActionType.
 */
using UnityEngine;

namespace Default {
    public enum EInventoryActionUiType
    {
        Button,
        Toggle,
        Slider
    }
}
