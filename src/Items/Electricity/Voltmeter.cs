/*
 * Models a voltmeter as a 1 MΩ resistor whose leads are the plus and minus plugs, and turns the
 * voltage across it into a needle angle every frame. While simulation is on, LateUpdate reads the
 * resistor's voltage delta, maps it to an angle and eases toward it. When it is off, the needle
 * eases back to zero. Enable and disable also show or hide the helper that prints the reading.
 */
using Default;
using SharpCircuit;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Items.Electricity
{
    public class Voltmeter : ItemBase, ICircuitElement
    {
        [SerializeField] private Transform _arrow;

        [SerializeField] private GameObject _helper;

        private Quaternion _startRotation;

        public GameObject GoPlus;
        public GameObject GoMinus;

        /// <summary>
        /// Volts per degree of swing: the angle is the voltage divided by this, so 1 V gives 10°.
        /// </summary>
        private const float LengthArrow = 0.1f;

        /// <summary>
        /// Delay for Smooth Damp Angle.
        /// </summary>
        private const float DampTime = 0.2f;

        #region Simulation

        private SharpCircuit.Resistor _voltmeter;
        
        private float _velocity;
        private float _currentAngle;

        public int CircuitElementId { get; set; }

        public override void Initialize()
        {
            CircuitElementId = gameObject.GetInstanceID();
            _startRotation = _arrow.localRotation;
            CreateCircuitElement();
        }

        private void LateUpdate()
        {
            if (IsEnableSimulation)
            {
                // The absolute value makes reversed leads swing the needle the same way. For
                // example, 5 V gives 50° and 12 V gives 120°. 15 V would give 150° but is clamped
                // to the 120° stop.
                float currentVoltage = Mathf.Abs((float) _voltmeter.getVoltageDelta());
                float offset = currentVoltage / LengthArrow;
                offset = Mathf.Clamp(offset, 0, 120);

                // SmoothDamp carries _velocity across frames, so the needle eases toward the
                // target over about DampTime seconds instead of jumping.
                _currentAngle = Mathf.SmoothDamp(_currentAngle, offset, ref _velocity, DampTime);

                if (_helper.activeSelf)
                {
                    _helper.GetComponentInChildren<Text>().text = currentVoltage.ToString("0.0");
                }
            }
            else
            {
                _currentAngle = Mathf.SmoothDamp(_currentAngle, 0, ref _velocity, DampTime);
            }

            // Rotates about local Y, on top of the rotation captured in Initialize.
            _arrow.localRotation = _startRotation * Quaternion.Euler(0f, _currentAngle, 0f);
        }

        public override void EnableSimulation()
        {
            IsEnableSimulation = true;
            _helper.gameObject.SetActive(true);
        }


        public override void DisableSimulation()
        {
            IsEnableSimulation = false;
            _helper.gameObject.SetActive(false);
        }

        public void CreateCircuitElement()
        {
            GoPlus.AddComponent<Plug>();
            GoMinus.AddComponent<Plug>();
            // A 1 MΩ resistance draws very little current, so connecting the meter barely changes
            // the circuit it measures.
            _voltmeter = new SharpCircuit.Resistor(1000000);
            
            
            Dictionary<GameObject, Circuit.Lead> pinToLead = new Dictionary<GameObject, Circuit.Lead>
            {
                {GoPlus, _voltmeter.leadIn},
                {GoMinus, _voltmeter.leadOut}
            };

            foreach (KeyValuePair<GameObject, Circuit.Lead> pin in pinToLead)
            {
                pin.Key.GetComponent<Plug>().Init(CircuitElementId, pin.Value);
            }
        }

        public void AddCircuitElementTo(ref Circuit circuit)
        {
            circuit.AddElement(_voltmeter);
        }

        #endregion
    }
}
