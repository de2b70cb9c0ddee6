/*
 * Curved trench piece: attaching aligns pivot 1 to a connector, and TunePosition tilts it from the
 * root's height. During simulation a helper tracks a child sphere with id 93 until the sphere
 * touches the table.
 */
using System.Linq;
using Default;
using UnityEngine;

namespace Default
{
    public class CurvedTrench : ItemBase
    {
        [SerializeField] private CurvedTrenchHelper _helper;

        private bool _isContainKineticSphere;
        private Transform _transKineticSphere;
        private KinematicSphere _kinematicSphere;

        void Update()
        {
            // Tracking pauses while the sphere touches the table.
            if (IsEnableSimulation && _isContainKineticSphere && !_kinematicSphere.IsTouchTable)
            {
                _helper.SetPos(_transKineticSphere.position);
            }
        }

        public override void Initialize()
        {
        }

        public override void SetParerntRelativePointerItem(ItemBase inventory, Transform[] connectors)
        {
            itemData.Transform.SetParent(inventory.itemData.ChildsContainer, false);
            SetPosition(1, connectors[0].localPosition);
        }

        public override void TunePosition(Transform transRoot)
        {
            // The tilt is the arcsin of the height above 1, in degrees: a root at y 1.5 gives 30
            // degrees and one at y 1 gives none; heights from 0 to 2 cover -90 to 90.
            float angle = Mathf.Asin(transRoot.position.y - 1f) * Mathf.Rad2Deg;
            itemData.Transform.localRotation = Quaternion.AngleAxis(angle, itemData.Transform.forward);
            SetPosition(1, transRoot.localPosition);
        }

        public override void EnableSimulation()
        {
            var item = ItemChilds.FirstOrDefault(x => x.itemData.Id == 93);
            // Without that child the helper stays hidden and Update does nothing, because its flag
            // stays false.
            if (item != null)
            {
                _kinematicSphere = item as KinematicSphere;
                _isContainKineticSphere = true;
                _transKineticSphere = item.itemData.Transform;
                _helper.gameObject.SetActive(true);
            }

            IsEnableSimulation = true;
        }

        public override void DisableSimulation()
        {
            // The sphere found is let go; the next start looks for a child with id 93 again.
            IsEnableSimulation = false;
            _isContainKineticSphere = false;
            _helper.gameObject.SetActive(false);
        }
    }
}
