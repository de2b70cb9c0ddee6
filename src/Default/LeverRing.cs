/*
 * A ring that Lever spawns as a child. During simulation it is moved into the dynamic root and
 * held to the lever by a fixed joint.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Default
{
    public class LeverRing : ItemBase
    {
        public void SetPosition(float posX)
        {
            // Only x is kept; y and z are set to zero, so the rings line up along the lever's
            // local x axis.
            itemData.Transform.localPosition = new Vector3(posX, 0);
        }

        public void SetJoint(Rigidbody connectedRigidbodyBody, float anchorPosX)
        {
            itemData.Joint = GetComponentInChildren<ConfigurableJoint>();
            itemData.Joint.connectedBody = connectedRigidbodyBody;
            itemData.Joint.connectedAnchor = new Vector3(anchorPosX, 0);
        }
        
        public override void MakeJoint()
        {
            // Any stored joint, including one taken by SetJoint, is removed first, so the ring
            // ends with a single FixedJoint to its parent's rigidbody. ItemParent must already be
            // set, as Lever.CreateRings does.
            if (itemData.Joint != null)
            {
                Destroy(itemData.Joint);
            }
            
            var joint = itemData.Transform.gameObject.AddComponent<FixedJoint>();
            joint.connectedBody = ItemParent.itemData.Rigidbody;
            itemData.Joint = joint;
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

            LoadItemState();
        }
    }
}
