/*
 * Models a clip that slides on a stand and holds one child item. Each frame it lets children with
 * id 53 or 92 fit themselves to it and writes the first child's id into an observed value. A
 * handler on that value opens two jaw parts by an angle chosen from the id. While this clip is the
 * pointer's current inventory, Update also clamps the clip's local height between a floor that
 * depends on the child and a ceiling of 0.55. Initialize must run before Update, because
 * OnChildConnect is created there.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Default
{
    public class MechanicStandClip : ItemBase
    {
        [SerializeField] private Transform _part1;
        [SerializeField] private Transform _part2;
        /// <summary>
        /// Holds the first child's id, or -1 when there is no child. Initialize subscribes the jaw
        /// pose handler to it.
        /// </summary>
        private ObservedValue<int> OnChildConnect;
        
        List<SldInventoryElmnt> _slider = new List<SldInventoryElmnt>();

        private void Update()
        {
         
            if (ItemChilds.Count > 0)
            {
                // Children with id 53 or 92 receive this clip's itemData through TunePosition
                // every frame.
                if (ItemChilds.First().itemData.Id == 53 || ItemChilds.First().itemData.Id == 92)
                {
                    ItemChilds.First().TunePosition(itemData);
                }
                OnChildConnect.Value = ItemChilds.First().itemData.Id;

            }
            else
            {
                // With no child the value becomes -1, which the handler maps to a jaw angle of 0.
                OnChildConnect.Value = -1;
            }

            // Height clamping runs only while the pointer's current inventory name equals this
            // object's name; otherwise the height is not touched.
            if (InventoryPointer.currentInventory == gameObject.name)
            {
                if (ItemChilds.Count.Equals(0))
                {
                    // With no child, the floor is 0.047.
                    if (transform.localPosition.y <= .047f)
                    {
                        transform.localPosition = new Vector3(transform.localPosition.x, 0.047f, transform.localPosition.z);
                    }
                    if (transform.localPosition.y >= 0.55f)
                    {
                        transform.localPosition = new Vector3(transform.localPosition.x, 0.55f, transform.localPosition.z);
                    }
                }
                else
                {
                    // The branches test whether any child has id 55, 18, 2 or 96, in that order,
                    // and a found child counts as true. The inner tests then read the first child.
                    // Every branch keeps the 0.55 ceiling and differs only in its floor.
                    if (!ItemChilds.Count.Equals(0) && ItemChilds.FirstOrDefault(a => a.itemData.Id.Equals(55)))
                    {
                        if (transform.localPosition.y <= 0.266f)
                        {
                            transform.localPosition = new Vector3(transform.localPosition.x, 0.266f, transform.localPosition.z);
                        }
                        if (transform.localPosition.y >= 0.55f)
                        {
                            transform.localPosition = new Vector3(transform.localPosition.x, 0.55f, transform.localPosition.z);
                        }
                    }  
                    else if (!ItemChilds.Count.Equals(0) && ItemChilds.FirstOrDefault(a => a.itemData.Id.Equals(18)))
                    {
                        // A child with id 18 that holds something of its own needs the higher
                        // floor of 0.329; an empty one allows 0.19.
                        if (ItemChilds.FirstOrDefault().itemData.ChildsContainer.childCount > 0)
                        {
                            if (transform.localPosition.y <= 0.329f)
                            {
                                transform.localPosition = new Vector3(transform.localPosition.x, 0.329f, transform.localPosition.z);
                            }
                            if (transform.localPosition.y >= 0.55f)
                            {
                                transform.localPosition = new Vector3(transform.localPosition.x, 0.55f, transform.localPosition.z);
                            }
                        }
                        else
                        {
                            if (transform.localPosition.y <= 0.19f)
                            {
                                transform.localPosition = new Vector3(transform.localPosition.x, 0.19f, transform.localPosition.z);
                            }
                            if (transform.localPosition.y >= 0.55f)
                            {
                                transform.localPosition = new Vector3(transform.localPosition.x, 0.55f, transform.localPosition.z);
                            }
                        }
                        
                    }
                    else if (!ItemChilds.Count.Equals(0) && ItemChilds.FirstOrDefault(a => a.itemData.Id.Equals(2)))
                    {
                        Quaternion childRotation = ItemChilds.FirstOrDefault().itemData.Transform.rotation;
                        // The exact zero test on the z component of the world rotation selects the
                        // 0.312 floor. Any other rotation falls back to 0.047.
                        if (childRotation.z.Equals(0f))
                        {
                            if (transform.localPosition.y <= .312f)
                            {
                                transform.localPosition = new Vector3(transform.localPosition.x, 0.312f, transform.localPosition.z);
                            }
                            if (transform.localPosition.y >= 0.55f)
                            {
                                transform.localPosition = new Vector3(transform.localPosition.x, 0.55f, transform.localPosition.z);
                            }
                        }
                        else
                        {                       
                            if (transform.localPosition.y <= 0.047f)
                            {
                                transform.localPosition = new Vector3(transform.localPosition.x, 0.047f, transform.localPosition.z);
                            }
                            if (transform.localPosition.y >= 0.55f)
                            {
                                transform.localPosition = new Vector3(transform.localPosition.x, 0.55f, transform.localPosition.z);
                            }
                        }
                    }
                    else if (!ItemChilds.Count.Equals(0) && ItemChilds.FirstOrDefault(a => a.itemData.Id.Equals(96)))
                    {
                        // The floor steps with how low the child hangs. Local y above -0.1291
                        // gives 0.155, above -0.251 gives 0.277, at least -0.3777 gives 0.404, and
                        // lower than that applies no floor. For example, a child at -0.2 makes a
                        // clip at 0.2 jump to 0.277.
                        if (ItemChilds.FirstOrDefault().itemData.Transform.localPosition.y > -.1291f)
                        {
                            if (transform.localPosition.y <= .155f)
                            {
                                transform.localPosition = new Vector3(transform.localPosition.x, 0.155f, transform.localPosition.z);
                            }
                        } 
                        else if (ItemChilds.FirstOrDefault().itemData.Transform.localPosition.y > -.251f)
                        {
                            if (transform.localPosition.y <= .277f)
                            {
                                transform.localPosition = new Vector3(transform.localPosition.x, 0.277f, transform.localPosition.z);
                            }
                        }
                        else if (ItemChilds.FirstOrDefault().itemData.Transform.localPosition.y >= -.3777f)
                        {
                            if (transform.localPosition.y <= .404f)
                            {
                                transform.localPosition = new Vector3(transform.localPosition.x, 0.404f, transform.localPosition.z);
                            }
                        }
                        
                        if (transform.localPosition.y >= 0.55f)
                        {
                            transform.localPosition = new Vector3(transform.localPosition.x, 0.55f, transform.localPosition.z);
                        }
                    }
                    else
                    {
                        if (transform.localPosition.y <= .047f)
                        {
                            transform.localPosition = new Vector3(transform.localPosition.x, 0.047f, transform.localPosition.z);
                        }
                        if (transform.localPosition.y >= 0.55f)
                        {
                            transform.localPosition = new Vector3(transform.localPosition.x, 0.55f, transform.localPosition.z);
                        }                     
                    }
                }
            }
        }

        public override void Initialize()
        {
            OnChildConnect = new ObservedValue<int>(-1);
            OnChildConnect.OnValueChanged += inventoryId =>
            {
                // Ids -1, 53, 55 and 92 map to 0, 17, 17 and 50 degrees. Any other id leaves the
                // jaws in their last pose.
                switch (inventoryId)
                {
                    case -1:
                        SetState(0);
                        break;
                    case 53:
                        SetState(17);
                        break;
                    case 55:
                        SetState(17);
                        break;
                    case 92:
                        SetState(50);
                        break;
                }
                
            };
        }

        public override void TunePosition(Vector3 position)
        {
            // The point is taken into the parent's local space and only its height is used. x and
            // z become 0, and y is clamped to 0.065..0.55, so a point at local y 0.7 yields 0.55.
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

        private void SetState(float angle)
        {
            // The two parts turn by equal and opposite angles about the clip's world up vector,
            // which is applied as a local rotation axis. An angle of 17 gives -17 and +17 degrees.
            _part1.localRotation = Quaternion.AngleAxis(-angle, transform.up);
            _part2.localRotation = Quaternion.AngleAxis(angle, transform.up);
        }
    }
}
