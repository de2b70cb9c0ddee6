/*
 * A plain UI holder that pairs an action type with its button or slider element.
 */
using UnityEngine;

namespace Default
{
    /// <summary>
    /// Для UI
    /// </summary>
    public class InventoryAction
    {
        public EInventoryActionUiType Type;
        public BtnInventoryElmnt Button;
        public SldInventoryElmnt Slider;
    }
}
