/*
 * Builds a pivoting lever that spawns four ring children along its local x axis and swings on a
 * hinge while simulation runs. Initialize must run first so the rings are in ItemChilds. MakeJoint
 * adds the hinge, EnableSimulation moves the lever into the dynamic root and makes it
 * non-kinematic, and DisableSimulation reattaches it and removes the hinge.
 */
using UnityEngine;

namespace Default
{
    public class Lever : ItemBase
    {
        [SerializeField] private GameObject _prefRing;

        private LeverRing[] _rings;

        /// <summary>
        /// Rings sit in mirrored pairs at x = +0.1 and +0.2 and at -0.1 and -0.2. Colliders are
        /// switched off before the rings are spawned.
        /// </summary>
        public override void Initialize()
        {
            itemData.Id = -1;
            SetActiveColliders(false);

            _rings = new LeverRing[4];
            _rings[0] = CreateRings(+0.1f, +0.17f);
            _rings[1] = CreateRings(+0.2f, +0.17f);
            _rings[2] = CreateRings(-0.1f, -0.17f);
            _rings[3] = CreateRings(-0.2f, -0.17f);
        }

        private LeverRing CreateRings(float posX, float anchorPosX)
        {
            var item = Instantiate(_prefRing);
            item.transform.SetParent(itemData.ChildsContainer, false);

            var script = item.GetComponent<LeverRing>();
            // Id 30 is the value MechanicWeight.MakeJoint checks in order to hinge a weight to the
            // lever itself instead of to the ring.
            script.itemData.Id = 30;
            script.ItemParent = this;
            ItemChilds.Add(script);
            script.SetPosition(posX);
            return script;
        }
        
        public override void EnableSimulation()
        {
            SaveItemState();
            itemData.Transform.parent = DynamicRoot.Instance.DynamicRootTransform;
            itemData.Rigidbody.isKinematic = false;
        }
        
        public override void DisableSimulation()
        {
            if (ItemParent != null)
            {
                itemData.Transform.parent = ItemParent.itemData.ChildsContainer;
            }

            itemData.Rigidbody.isKinematic = true;
            
            // The hinge from MakeJoint is destroyed here, so each simulation run starts with a new
            // one.
            if (itemData.Joint != null)
            {
                Destroy(itemData.Joint);
            }
            
            LoadItemState();
        }
        
        public override void MakeJoint()
        {
            if (ItemParent != null)
            {
                var joint = itemData.Transform.gameObject.AddComponent<HingeJoint>();
                joint.connectedBody = ItemParent.itemData.Rigidbody;
                joint.axis = Vector3.forward;

                // Swing is limited to ±80 degrees about the forward axis, with no bounce at the
                // stops.
                joint.useLimits = true;
                var limits = joint.limits;
                limits.min = -80;
                limits.bounciness = 0f;
                limits.bounceMinVelocity = 0.2f;
                limits.max = 80;
                joint.limits = limits;

                itemData.Joint = joint;
            }
        }
    }
}
