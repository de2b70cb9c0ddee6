using System.Linq;
using UnityEngine;

namespace Default
{
    /// <summary>
    /// Clip with two fixed parts registered as its own children with id 104.
    /// </summary>
    public class MechanicDoubleStandClip : ItemBase
    {
        [SerializeField] private ItemBase _part1;
        [SerializeField] private ItemBase _part2;

        /// <summary>
        /// Each frame, the last child attached, if its id is 53 or 92, is moved to follow this clip;
        /// the two fixed parts come first in the list.
        /// </summary>
        private void Update()
        {
            if (ItemChilds.Count > 0)
            {
                if (ItemChilds.Last().itemData.Id == 53 || ItemChilds.Last().itemData.Id == 92)
                {
                    ItemChilds.Last().TunePosition(itemData);
                }
            }
        }

        public override void Initialize()
        {
            _part1.itemData.Id = 104;
            _part1.ItemParent = this;
            ItemChilds.Add(_part1);
            
            _part2.itemData.Id = 104;
            _part2.ItemParent = this;
            ItemChilds.Add(_part2);
        }

        /// <summary>
        /// Height is taken in the parent's space and kept between 0.065 and 0.55, so the clip stays
        /// on the stand.
        /// </summary>
        public override void TunePosition(Vector3 position)
        {
            float y = itemData.Transform.parent.InverseTransformPoint(position).y;
            y = Mathf.Clamp(y, 0.065f, 0.55f);
            
            SetPositionToObjects(new Vector3(0, y, 0));
        }

        public override void EnableSimulation()
        {
            SaveItemState();
        }
        
        public override void DisableSimulation()
        {
            LoadItemState();
        }
    }
}
