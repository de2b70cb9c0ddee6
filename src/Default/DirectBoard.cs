/*
 * Board that sits on a parent at an angle taken from the parent's height. When simulation starts
 * it collects the items placed in its container. While simulation runs it moves a helper to pivot
 * 0 of an item with id 66, found as the first child of its first child.
 */
using System.Linq;
using Default;
using UnityEngine;

namespace Default
{
    public class DirectBoard : ItemBase
    {
        [SerializeField] private DirectBoardHelper _helper;

        void Update()
        {
            if (IsEnableSimulation && ItemChilds.Count > 0)
            {
                // Only the first child's first child is checked; if that child has no children the
                // frame is skipped.
                var virtualObject = ItemChilds.First().ItemChilds.FirstOrDefault();
                if (virtualObject == null)
                {
                    return;
                }

                if (virtualObject.itemData.Id == 66)
                {
                    _helper.SetPos(virtualObject.itemData.Pivots[0].position);
                }
            }
        }

        public override void SetParentAndSetPosRelativeToIt(ItemBase itemBase, RaycastHit hit)
        {
            itemData.Transform.SetParent(itemBase.itemData.ChildsContainer, false);
            TunePosition(itemBase.itemData);
        }

        public override void TunePosition(ItemDataSettings parentItemDataSettings)
        {
            // The angle is the arcsin of the parent's height minus 0.975, in degrees: y 1.475
            // gives 30 and y 0.975 gives 0.
            float angle = Mathf.Asin(parentItemDataSettings.Transform.position.y - 0.975f) * Mathf.Rad2Deg;
            itemData.Transform.localRotation = Quaternion.AngleAxis(angle, itemData.Transform.forward);
            // The offset is taken after rotating, so the board's pivot 1 lands exactly on the
            // parent's first connector.
            var deltaPosition = itemData.Transform.position - itemData.Pivots[1].position;
            itemData.Transform.position = parentItemDataSettings.Connectors[0].position + deltaPosition;
        }

        public override void EnableSimulation()
        {
            _helper.SetStartPos();
            AddChilds();
            IsEnableSimulation = true;
            _helper.gameObject.SetActive(true);
        }

        public override void DisableSimulation()
        {
            IsEnableSimulation = false;
            _helper.gameObject.SetActive(false);
        }

        private void AddChilds()
        {
            var children = itemData.ChildsContainer.GetComponentsInChildren<ItemBase>();
            if (children != null)
            {
                foreach (var child in children)
                {
                    // Children are deduplicated by item id, so an item that shares an id with a
                    // child already listed is left out.
                    if (ItemChilds.FirstOrDefault(a => a.itemData.Id == child.itemData.Id) == null)
                    {
                        ItemChilds.Add(child);
                    }
                }
            }
        }
    }
}
