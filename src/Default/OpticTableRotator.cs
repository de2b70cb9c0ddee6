/*
 * Rotating table item. Initialization sets its id to 102, turns its colliders off, makes its
 * rigidbody kinematic and subscribes to the helper's rotate event, so an angle of 30 yields a yaw
 * of -30°. Enabling and disabling the simulation show and hide the helper's great-grandparent
 * object.
 */
using UnityEngine;

namespace Default
{
    public class OpticTableRotator : ItemBase
    {
       [SerializeField] private BallisticGunRotator _helper;

        public override void Initialize()
        {
            itemData.Id = 102;
            
            SetActiveColliders(false);
            itemData.Rigidbody.isKinematic = true;
            _helper.OnRotateAngle += angle => itemData.Transform.rotation = Quaternion.Euler(0, -angle, 0);
        }

        public override void EnableSimulation()
        {
            _helper.transform.parent.parent.parent.gameObject.SetActive(true);
        }

        public override void DisableSimulation()
        {
            _helper.transform.parent.parent.parent.gameObject.SetActive(false);
        }
    }
}
