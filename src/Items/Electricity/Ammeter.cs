/*
 * Ties an on-screen ammeter to a SharpCircuit Wire and turns the current through that wire into a
 * needle angle and a text readout. Initialize fixes the element id, remembers the needle's resting
 * rotation and builds the wire with its two plugs. Once the simulation is enabled, LateUpdate
 * reads the current every frame, eases the needle toward the matching angle and writes the value
 * into the helper text. The helper is shown or hidden together with the simulation flag.
 */
using SharpCircuit;
using UnityEngine;
using UnityEngine.UI;

namespace Items.Electricity
{
    public class Ammeter : Default.ItemBase, ICircuitElement
    {
        [SerializeField] protected Transform arrow;
        [SerializeField] protected GameObject helper;
        
        private Quaternion _startRotation;
        
        /// <summary>
        /// Degrees of needle turn per unit of current are 1 / LengthArrow, so 10 degrees per unit.
        /// </summary>
        private const float LengthArrow = 0.1f;
        private const float DampTime = 0.2F;

        private float _velocity;
        private float _currentAngle;

        protected float Max = 120;
        protected float Min;

        protected float Factor = 1;

        public GameObject GoPlus;
        public GameObject GoMinus;

        /// <summary>
        /// Created in CreateCircuitElement; GetCurrent and AddCircuitElementTo need Initialize to
        /// have run first.
        /// </summary>
        private Wire _ammeter;
        
        public override void Initialize()
        {
            CircuitElementId = gameObject.GetInstanceID();
            // The needle angle is applied on top of this rotation, so the model's resting pose
            // stays at zero.
            _startRotation = arrow.localRotation;
            CreateCircuitElement();
        }

        public virtual void LateUpdate()
        {
            if (IsEnableSimulation)
            { 
                var current = GetCurrent();
                // For a current of 2 the target is 2 / 0.1 = 20 degrees; from 12 upward the clamp
                // holds it at Max = 120.
                float targetAngle = current / LengthArrow;
                targetAngle = Mathf.Clamp(targetAngle, Min, Max);
                _currentAngle = Mathf.SmoothDamp(_currentAngle, targetAngle, ref _velocity, DampTime);
                SetHelperText(current.ToString("0.0"));
            }
            else
            {
                // With the simulation off, the needle eases back to zero instead of freezing where
                // it was.
                _currentAngle = Mathf.SmoothDamp(_currentAngle, 0f, ref _velocity, DampTime);
            }
            arrow.localRotation = _startRotation * Quaternion.Euler(0, _currentAngle, 0);
        }

        protected virtual float GetCurrent()
        {
            // The absolute value makes reversed polarity read the same as forward, so the needle
            // never goes below Min = 0.
            return Mathf.Abs((float) _ammeter.getCurrent()*Factor);
        }

        private void SetHelperText(string text)
        {
            if (helper.activeSelf)
            {
                helper.GetComponentInChildren<Text>().text = text;
            }
        }

        public override void EnableSimulation()
        { 
            IsEnableSimulation = true;
            helper.gameObject.SetActive(true);
        }

        public override void DisableSimulation()
        {
            IsEnableSimulation = false;
            helper.gameObject.SetActive(false);
        }
        
        public int CircuitElementId { get; set; }
        public Wire AmmeterWire => _ammeter;

        public void AddCircuitElementTo(ref Circuit circuit)
        {
            circuit.AddElement(_ammeter);
        }

        /// <summary>
        /// The id has to be set before this runs, because each plug gets it in Init; GoPlus maps to
        /// the wire's leadIn and GoMinus to its leadOut.
        /// </summary>
        public void CreateCircuitElement()
        {
            GoPlus.AddComponent<Default.Plug>();
            GoMinus.AddComponent<Default.Plug>();

            _ammeter = new Wire();
            var plugToLead =
                new System.Collections.Generic.Dictionary<GameObject, Circuit.Lead>
            {
                {GoPlus, _ammeter.leadIn},
                {GoMinus, _ammeter.leadOut},
            };
            foreach (var plug in plugToLead)
            {
                plug.Key.GetComponent<Default.Plug>().Init(CircuitElementId, plug.Value);
            }
        }
    }
}
