/*
 * Simulates a hanging weight whose joint depends on what it hangs from. On a spring balance, it
 * models buoyancy by shifting the spring anchor as the weight sinks into a measuring glass.
 * MakeJoint picks a hinge or a spring from the parent's id, and EnableSimulation frees the weight
 * into the dynamic root and looks up the glass. Update then sets the glass level, the anchor and
 * the dynamometer reading, and keeps the weight within a band below its holder. DisableSimulation
 * reattaches the weight and removes the joint.
 */
using Items.Molecular;
using UnityEngine;

namespace Default
{
    public class MechanicWeight : ItemBase
    {
        private MeasuringGlass _measuringGlass;
        private SpringJoint _springJoint;
        /// <summary>
        /// Rest anchor saved when the balance spring is made; Update lerps from it. For any other
        /// parent it stays zero.
        /// </summary>
        private Vector3 _springJointAnchor;

        public override void MakeJoint()
        {
            if (ItemParent != null)
            {
                // The parent's id decides the joint. With no parent, or an id other than 3, 2, 30
                // or 18, the weight gets no joint.
                if (ItemParent.itemData.Id == 3)
                {
                    var joint = itemData.Transform.gameObject.AddComponent<HingeJoint>();
                    joint.axis = transform.forward;
                    joint.connectedBody = ItemParent.itemData.Rigidbody;
                    itemData.Joint = joint;
                }
                else if (ItemParent.itemData.Id == 2)
                {
                    var springJoint = itemData.Transform.gameObject.AddComponent<SpringJoint>();
                    // The spring links to the grandparent's body with spring 20 and damper 2.
                    // Rotation and x/z motion are frozen, so the weight can only bob vertically.
                    springJoint.connectedBody = ItemParent.ItemParent.itemData.Rigidbody;
                    springJoint.anchor = new Vector3(0, 0f, 0.015f);
                    springJoint.spring = 20; 
                    springJoint.damper = 2;
                    itemData.Joint = springJoint;

                    itemData.Rigidbody.freezeRotation = true;
                    itemData.Rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
                }
                else if (ItemParent.itemData.Id == 30)
                {
                    // Id 30 is a lever ring, so the hinge skips the ring and joins the lever's own
                    // rigidbody one level up.
                    var joint = itemData.Transform.gameObject.AddComponent<HingeJoint>();
                    joint.axis = transform.forward;
                    joint.connectedBody = ItemParent.ItemParent.itemData.Rigidbody;
                    itemData.Joint = joint;
                }
                else if (ItemParent.itemData.Id == 18)
                {
                    _springJoint = itemData.Transform.gameObject.AddComponent<SpringJoint>();
                    _springJoint.connectedBody = ItemParent.ItemParent.itemData.Rigidbody;
                    _springJoint.anchor = new Vector3(0, 0.1605f, 0);
                    _springJointAnchor = _springJoint.anchor;
                    // Auto configuration is off so that the connected anchor set next is kept.
                    // Spring 200 makes this balance stiffer than the id 2 spring.
                    _springJoint.autoConfigureConnectedAnchor = false;
                    _springJoint.connectedAnchor = new Vector3(-0.1289f, 0, 0.01426f);
                    _springJoint.spring = 200; 
                    itemData.Joint = _springJoint;

                    itemData.Rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
                }
            }
        }

        public override bool CanBeConnect(ItemBase parentInventory)
        {
            // A parent that already holds any child is refused, so each slot takes one weight.
            if (parentInventory.ItemChilds.Count > 0)
            {
                return false;
            }
            
            return base.CanBeConnect(parentInventory);
        }
        
        public override void EnableSimulation()
        {
            SaveItemState();
            itemData.Transform.parent = DynamicRoot.Instance.DynamicRootTransform;
            itemData.Rigidbody.isKinematic = false;

            // The explicit cast throws if inventory 37 is another type. A null result stays null,
            // and Update then skips the immersion step.
            _measuringGlass = (MeasuringGlass)itemData.CreatedInventory.GetInventory(37);
            base.EnableSimulation();
        }
        
        public override void DisableSimulation()
        {
            // Base teardown runs first, before the weight is reparented and made kinematic.
            base.DisableSimulation();
            
            if (ItemParent != null)
            {
                itemData.Transform.parent = ItemParent.itemData.ChildsContainer;
            }

            itemData.Rigidbody.isKinematic = true;
            
            if (itemData.Joint != null)
            {
                Destroy(itemData.Joint);
            }
            
            LoadItemState();
        }

        public override void SetParentAndSetPosRelativeToIt(ItemBase itemBase, RaycastHit hit)
        {
            itemData.Transform.SetParent(itemBase.itemData.ChildsContainer,false);
            SetPosition(1, itemBase.itemData.Connectors[0].localPosition);
        }

        private void Update()
        {
            float currentPosY = itemData.Transform.position.y;
            
            // Starts at the rest anchor, so outside the immersion band the dynamometer shows the
            // unloaded value.
            float joinAnchorPosY = _springJointAnchor.y;
            
            if (IsEnableSimulation)
            {
                // Immersion applies only for world y from 1.07 to 1.14, with a glass found, a
                // balance parent (id 18) and matter in the glass.
                if (1.14f >= currentPosY && currentPosY >= 1.07f && _measuringGlass != null && ItemParent != null && ItemParent.itemData.Id == 18)
                {
                    if (_measuringGlass.Container?.Matter != null)
                    {
                        // The reversed bounds make depth grow as y falls: 1.13 gives 0, 1.08 gives
                        // 1, and values outside are clamped. So y 1.105 gives 0.5, an extra volume
                        // of 10, blend weight 84 and the label V 210.
                        float lerpAmount = Mathf.InverseLerp(1.13f, 1.08f, currentPosY);
                        
                        float additionalVolume = lerpAmount * 20;

                        _measuringGlass.itemData.SkinnedMeshRenderers[1].SetBlendShapeWeight(0, 80 + additionalVolume * 0.4f);
                        _measuringGlass.VText.text = "V\n" + Mathf.RoundToInt(200 + additionalVolume).ToString();

                        // In experiment 4 the anchor target depends on the liquid, and a liquid
                        // type not listed keeps the rest anchor. Example: water at depth 0.5 moves
                        // the anchor from 0.1605 to about 0.15952.
                        if (itemData.ExperimentId == 4)
                        {
                            if (_measuringGlass.Container?.Matter != null)
                            {
                                switch (_measuringGlass.liquidType)
                                {
                                    case ELiquidType.Water:
                                        joinAnchorPosY = Mathf.Lerp(_springJointAnchor.y, 0.158540f, lerpAmount);
                                        break;
                                    case ELiquidType.Kerosene:
                                        joinAnchorPosY = Mathf.Lerp(_springJointAnchor.y, 0.158736f, lerpAmount);
                                        break;
                                    case ELiquidType.VegetableOil:
                                        joinAnchorPosY = Mathf.Lerp(_springJointAnchor.y, 0.158677200f, lerpAmount);
                                        break;
                                    case ELiquidType.Alcohol:
                                        joinAnchorPosY = Mathf.Lerp(_springJointAnchor.y, 0.158932f, lerpAmount);
                                        break;
                                }
                            }                            
                        }
                        else
                        {
                            joinAnchorPosY = Mathf.Lerp(_springJointAnchor.y, 0.158500f, lerpAmount);
                        }

                        if (_springJoint != null)
                        {
                            _springJoint.anchor = new Vector3(0, joinAnchorPosY, 0);
                        }
                    }
                }
                
                // Searched for in the scene every frame; if none is present, no reading is sent.
                var dynamometer = FindObjectOfType<Dynamometer>();
                // Only a weight hanging on the balance's spring joint gives its reading.
                if (dynamometer != null && _springJoint != null)
                {
                    // The reading is the anchor height above 0.1505, times 150. 0.1605 gives 1.5,
                    // and a full immersion outside experiment 4 (0.1585) gives 1.2.
                    dynamometer.SetHelper((joinAnchorPosY - 0.1505f) * 150f);
                }
                
                if (ItemParent != null && ItemParent.itemData.Id == 18)
                {
                    // The weight is kept between 0.24 and 0.1605 below the holder's grandparent
                    // body; outside that band its y snaps to 0.1605 below. With the body at 1.3, a
                    // weight at 1.0 moves to 1.1395.
                    if (gameObject.transform.position.y > ItemParent.ItemParent.itemData.Rigidbody.transform.position.y - 0.1605f || 
                        gameObject.transform.position.y + 0.24f < ItemParent.ItemParent.itemData.Rigidbody.transform.position.y)
                    {
                        itemData.Transform.position = new Vector3(itemData.Transform.position.x, 
                            ItemParent.ItemParent.itemData.Rigidbody.transform.position.y - 0.1605f, 
                            itemData.Transform.position.z);
                    }
                }
                
                if (ItemParent != null && ItemParent.itemData.Id == 2)
                {
                    // For a spring parent, the band runs from 0.35 below the grandparent up to its
                    // height. A weight outside the band snaps level with the grandparent's body.
                    if (gameObject.transform.position.y > ItemParent.ItemParent.itemData.Transform.position.y || 
                        gameObject.transform.position.y + 0.35f < ItemParent.ItemParent.itemData.Transform.position.y)
                    {
                        itemData.Transform.position = new Vector3(itemData.Transform.position.x, 
                            ItemParent.ItemParent.itemData.Rigidbody.transform.position.y, 
                            itemData.Transform.position.z);
                    }              
                }
            }
        }

        private void OnTriggerEnter(Collider other)
        {
        }
    }
}
