/*
 * Mount that carries a ballistic gun and its bullet sphere. Initialize builds the child chain of
 * mount, gun and bullet, and a rotator on the helper turns the gun. During simulation the helper
 * follows the bullet while it is off the table. EnableSimulation gives the helper the bullet's
 * start transform before Update begins tracking.
 */
using System.Linq;
using UnityEngine;

namespace Default
{
    public class BindingBallisticGun : ItemBase
    {
        [SerializeField] private BallisticGun _ballisticGun;
        [SerializeField] private BallisticGunHelper _helper;
        private KinematicSphere _kinematicSphere;

        void Update()
        {
            if (IsEnableSimulation && !_kinematicSphere.IsTouchTable)
            {
                Debug.Log("Not toch table");
                _helper.SetPos(_kinematicSphere.itemData.Transform.position);
            }
        }

        public override void OnConnected()
        {
            _helper.gameObject.SetActive(true);
        }

        public override void Initialize()
        {
            ItemChilds.Add(_ballisticGun);
            _ballisticGun.itemData.Id = 103;
            _ballisticGun.ItemParent = this;
            _ballisticGun.Initialize();
            // Gun.Initialize must run first, because it puts the bullet into the gun's ItemChilds,
            // and First() throws on an empty list. The bullet becomes this mount's second child.
            ItemChilds.Add(_ballisticGun.ItemChilds.First());
            _kinematicSphere = _ballisticGun.ItemChilds.First() as KinematicSphere;
            _helper.Rotator.OnRotateAngle += Rotator_OnRotateAngle;
            _helper.gameObject.SetActive(false);
        }

        private void Rotator_OnRotateAngle(float angle)
        {
            // ItemChilds.First() is the gun, since Initialize adds it first, so the rotator's
            // negated angle turns the gun about its local z axis.
            ItemChilds.First().itemData.Transform.localRotation =
                Quaternion.AngleAxis(-angle, Vector3.forward);
        }

        public override void SetParentAndSetPosRelativeToIt(ItemBase itemBase, RaycastHit hit)
        {
            itemData.Transform.SetParent(itemBase.itemData.ChildsContainer, true);
            var hitTransform = hit.collider.transform;
            var hitTransformPosition = hitTransform.position;
            SetPositionAndRotation(2, hitTransformPosition, Quaternion.LookRotation(hitTransform.forward));
        }

        public override void SetPositionAndRotation(int indexPivot, Vector3 position, Quaternion rotation)
        {
            itemData.Transform.localRotation = rotation;
            // Rotation is set first because the pivot offset depends on it; the shift then puts
            // the chosen pivot exactly on position.
            itemData.Transform.position = position + (itemData.Transform.position - itemData.Pivots[indexPivot].position);
        }

        public override void EnableSimulation()
        {
            _helper.SetStartPos(_kinematicSphere.itemData.Transform);
            _helper.Helper2.SetActive(true);
            IsEnableSimulation = true;
        }

        public override void DisableSimulation()
        {
            IsEnableSimulation = false;
            _helper.Helper2.SetActive(false);
        }
    }
}
