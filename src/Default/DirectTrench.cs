/*
 * A trench item that tilts itself to its parent's height and, during simulation, feeds the
 * position of an attached kinematic sphere to a distance helper. EnableSimulation looks for a
 * child with id 93, stores it and shows the helper from the sphere's start. Update then sends the
 * sphere's position each frame until it touches the table. Angle is static, so the last trench
 * tuned sets it for every reader.
 */
using System.Linq;
using UnityEngine;

namespace Default
{
    public class DirectTrench : ItemBase
    {
        [SerializeField] private DirectTrenchHelper _helper;

        private bool _isContainKineticSphere;
        private Transform _transKineticSphere;
        private KinematicSphere _kinematicSphere;

        public static float Angle { get; private set; }

        private void Update()
        {
            if (IsEnableSimulation && _isContainKineticSphere && !_kinematicSphere.IsTouchTable)
            {
                _helper.SetPos(_transKineticSphere.position);
            }
        }

        public override void SetParentAndSetPosRelativeToIt(ItemBase itemBase, RaycastHit hit)
        {
            itemData.Transform.SetParent(itemBase.itemData.ChildsContainer, false);
            TunePosition(itemBase.itemData);
        }

        public override void TunePosition(ItemDataSettings parentItemDataSettings)
        {
            // The angle is arcsin of the parent's height above 0.975, in degrees; a parent at y
            // 1.475 gives asin(0.5) = 30°. The difference must lie within −1 to 1 for a real
            // result.
            Angle = Mathf.Asin(parentItemDataSettings.Transform.position.y - 0.975f) * Mathf.Rad2Deg;
            itemData.Transform.localRotation = Quaternion.AngleAxis(Angle, Vector3.forward);
            // Rotation comes first so the pivot offset reflects the new tilt. Pivot 1 then lands
            // on the parent's first connector.
            var dif = itemData.Transform.position - itemData.Pivots[1].position;
            itemData.Transform.position = parentItemDataSettings.Connectors[0].position + dif;
        }

        public override void EnableSimulation()
        {
            // Only the first child with id 93 is tracked; without one, the helper stays hidden but
            // simulation still turns on.
            var kinematicInstance = ItemChilds.Where(x => x.itemData.Id == 93).FirstOrDefault();
            if (kinematicInstance != null)
            {
                _kinematicSphere = kinematicInstance as KinematicSphere;
                _isContainKineticSphere = true;
                _transKineticSphere = kinematicInstance.itemData.Transform;
                _helper.SetStartPos(_transKineticSphere);
                _helper.gameObject.SetActive(true);
            }
            IsEnableSimulation = true;
        }

        public override void DisableSimulation()
        {
            // Clearing the flag stops Update from sending positions.
            _isContainKineticSphere = false;
            _helper.gameObject.SetActive(false);
            IsEnableSimulation = false;
        }
    }
}
