/*
 * A clip on a double stand that each frame passes its data to a first child with id 53 or 92. It
 * is repositioned by height only. Simulation start saves its state.
 */
using System.Linq;
using UnityEngine;

namespace Default
{
    public class MechanicSupportDoubleStandClip : ItemBase
    {
        private void Update()
        {
            if (ItemChilds.Count > 0)
            {
                if (ItemChilds.First().itemData.Id == 53 || ItemChilds.First().itemData.Id == 92)
                {
                    ItemChilds.First().TunePosition(itemData);
                }
            }
        }

        public override void TunePosition(Vector3 position)
        {
            // Example: a point at parent-local y 0.01 is raised to 0.065, and x and z are zeroed.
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
        }
    }
}
