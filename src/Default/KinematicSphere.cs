/*
 * Turns a sphere item into a physics body while simulation runs and puts it back in place when
 * simulation stops. Attaching puts the sphere at the parent's first connector. EnableSimulation
 * saves its state, moves it under the dynamic root, makes it non-kinematic and starts a fresh
 * trail. Collisions with a Table, or with a Pickable that has a MetalCylinder, set IsTouchTable.
 * Update copies that flag into OnTouch each frame, and the handler in Start calls
 * Timer.Instance.PinTimer when it reports true. DisableSimulation puts the parent back, makes the
 * sphere kinematic, loads the saved state and clears the flag.
 */
using UnityEngine;

namespace Default
{
    public class KinematicSphere : ItemBase
    {
        /// <summary>
        /// Cleared in Start and again on each EnableSimulation, so every run draws a new trail; it
        /// is switched off when simulation stops.
        /// </summary>
        [SerializeField] private TrailRenderer _trailRenderer;

        /// <summary>
        /// The parent connector's local position, stored when the sphere is attached, so
        /// TunePosition can keep its y and z.
        /// </summary>
        private Vector3 _buferConnectorPos;
        /// <summary>
        /// The parent's Id, stored when the sphere is attached; TunePosition acts only when this is
        /// 53.
        /// </summary>
        private int _bufferParentId;
        public bool IsTouchTable;
        /// <summary>
        /// Created in Start, so Update depends on Start having run first, which Unity guarantees.
        /// </summary>
        private ObservedValue<bool> OnTouch;

        // Start is called before the first frame update
        private void Start()
        {
            IsTouchTable = false;
            _trailRenderer.Clear();
            OnTouch = new ObservedValue<bool>(false);

            OnTouch.OnValueChanged += value =>
            {
                if (value)
                {
                    Timer.Instance.PinTimer();
                }
            };
        }

        // Update is called once per frame
        private void Update()
        {
            OnTouch.Value = IsTouchTable;
        }

        private void OnCollisionEnter(Collision collision)
        {
            // Contacts outside simulation are ignored, so placing the sphere in edit mode cannot
            // set the touch flag.
            if (!SimulationManager.IsEnableSimulation)
                return;
            if (collision.gameObject.CompareTag("Table"))
            {
                IsTouchTable = true;
                return;
            }

            if (collision.gameObject.CompareTag("Pickable") && collision.gameObject.GetComponent<MetalCylinder>() != null)
            {
                IsTouchTable = true;
            }
        }

        /// <summary>
        /// Passing false to SetParent makes the connector's local position apply in ChildsContainer
        /// space. The sphere is turned 90 degrees about z, and the parent's Id picks which physics
        /// settings apply.
        /// </summary>
        public override void SetParentAndSetPosRelativeToIt(ItemBase itemBase, RaycastHit hit)
        {
            itemData.Transform.SetParent(itemBase.itemData.ChildsContainer, false);
            itemData.Transform.localPosition = itemBase.itemData.Connectors[0].localPosition;

            itemData.Transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
            _buferConnectorPos = itemBase.itemData.Connectors[0].localPosition;
            _bufferParentId = itemBase.itemData.Id;

            if (itemBase.itemData.Id == 55)
            {
                itemData.DirAxis = ActiveAxis.None;
                itemData.Rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
                itemData.Rigidbody.drag = 0;
                itemData.Rigidbody.angularDrag = 0;
            }

            if (itemBase.itemData.Id == 53)
            {
                foreach (var c in itemData.Colliders)
                {
                    c.material.dynamicFriction = 0;
                    c.material.staticFriction = 0;
                    c.material.bounciness = 0;
                    c.material.frictionCombine = PhysicMaterialCombine.Multiply;
                    c.material.bounceCombine = PhysicMaterialCombine.Average;
                }
            }
        }

        public override void TunePosition(Vector3 position)
        {
            // The sphere slides only along the parent's local x. For example, if the point maps to
            // local x 0.3, localPosition becomes (0.3, connector y, connector z).
            if (_bufferParentId == 53)
            {
                var x = itemData.Transform.parent.InverseTransformPoint(position).x;
                var localPosition = new Vector3(x, _buferConnectorPos.y, _buferConnectorPos.z);
                itemData.Transform.localPosition = localPosition;
            }
        }

        public override void EnableSimulation()
        {
            // The state has to be saved before reparenting, because DisableSimulation's
            // LoadItemState restores the attached pose.
            SaveItemState();
            itemData.Transform.parent = DynamicRoot.Instance.DynamicRootTransform;
            itemData.Rigidbody.isKinematic = false;

            // ItemParent is checked for null before its Id is read. The push is applied once,
            // along the sphere's negative right axis, with a random strength from 39 to 41.
            if (ItemParent!=null && ItemParent.itemData.Id == 103)
            {
                foreach (var c in itemData.Colliders)
                {
                    c.material.dynamicFriction = 0;
                    c.material.staticFriction = 0;
                    c.material.bounciness = 0;
                    c.material.frictionCombine = PhysicMaterialCombine.Multiply;
                    c.material.bounceCombine = PhysicMaterialCombine.Average;
                }

                itemData.Rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
                itemData.Rigidbody.mass = 0.15f;
                itemData.Rigidbody.AddForce(-itemData.Transform.right * Random.Range(39f, 41f),ForceMode.Force);
            }

            _trailRenderer.Clear();
            _trailRenderer.enabled = true;
        }

        public override void DisableSimulation()
        {
            //Revert Transform
            if (ItemParent != null)
            {
                itemData.Transform.parent = ItemParent.itemData.ChildsContainer;
            }
            
            itemData.Rigidbody.isKinematic = true;

            // Runs after the parent is restored and the body is made kinematic, so the loaded
            // state applies to the attached, non-physical sphere.
            LoadItemState();

            _trailRenderer.enabled = false;
            IsTouchTable = false;
        }
    }
}
