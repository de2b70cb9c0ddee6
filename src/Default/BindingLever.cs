/*
 * Mount holding a lever: Initialize registers and initializes the lever as its child, and
 * attaching places the mount's pivot 1 at the parent's first connector.
 */
using UnityEngine;

namespace Default
{
    public class BindingLever : ItemBase
    {
        [SerializeField] private Lever _lever;

        public override void Initialize()
        {
            ItemChilds.Add(_lever);
            _lever.ItemParent = this;
            _lever.Initialize();
        }

        public override void SetParentAndSetPosRelativeToIt(ItemBase itemBase, RaycastHit hit)
        {
            itemData.Transform.SetParent(itemBase.itemData.ChildsContainer, true);
            SetPosition(1, itemBase.itemData.Connectors[0].localPosition);
        }
    }
}
