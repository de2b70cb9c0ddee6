/*
 * Makes an adjustable DC source into a placeable item. Initialize shows the value on the board and
 * builds a SharpCircuit DCVoltageSource with a 1 Ω resistor in series, and the free ends become
 * the plus and minus plugs. The inventory slider calls SetVoltage, which updates the board and the
 * live source. AddCircuitElementTo adds both parts to a circuit and joins the source's positive
 * lead to the resistor.
 */
using Default;
using SharpCircuit;
using System.Collections.Generic;
using GameFramework;
using UnityEngine;
using UnityEngine.UI;

namespace Items.Electricity
{
    public class VoltageSource : ItemBase, ICircuitElement
    {
        [SerializeField] private Text _txtVoltageBoard;
        [SerializeField] private GameObject GoPlus;
        [SerializeField] private GameObject GoMinus;
        [SerializeField] private float voltage;

        private DCVoltageSource _v;
        private SharpCircuit.Resistor _r;

        public override void Initialize()
        {
            // The id is set before CreateCircuitElement because every plug is initialised with it.
            CircuitElementId = gameObject.GetInstanceID();
            _txtVoltageBoard.text = $"{voltage:0.0} V";
            CreateCircuitElement();
        }

        public override void EnableSimulation()
        {
            itemData.InventoryActionsSimModePanel.ActionsMenu.SetActive(true);
        }

        public override void DisableSimulation()
        {
            itemData.InventoryActionsSimModePanel.ActionsMenu.SetActive(false);
        }

        /// <summary>
        /// Builds one slider action from 0 to 12 V with two localized labels. It starts at the
        /// current voltage, and moving it calls SetVoltage.
        /// </summary>
        public override List<IItemAction> GetInventoryActions()
        {
            string voltageText = Localization.LocalizationSettings.GetLocalizedString(5032);
            string unitText = Localization.LocalizationSettings.GetLocalizedString(5045);
            InventoryAct = new List<IItemAction>
            {
                new SliderItemFactory(new string[]
                    {voltageText, unitText}, SetVoltage,
                    new SliderSettings(voltage, 0, 12))
            };
            return InventoryAct;
        }


        /// <summary>
        /// Needs _v from CreateCircuitElement. The source gets the clamped Voltage, while the board
        /// shows the raw slider value.
        /// </summary>
        private void SetVoltage(float value)
        {
            voltage = value;
            _v.maxVoltage = Voltage;
            _txtVoltageBoard.text = $"{value:0.0} V";
        }

        #region Simulation

        public int CircuitElementId { get; set; }

        /// <summary>
        /// Keeps the source strictly above zero, so a slider at 0 still gives a tiny positive
        /// voltage.
        /// </summary>
        private float Voltage => Mathf.Max(0.00000000001f, voltage);

        public void CreateCircuitElement()
        {
            GoPlus.AddComponent <Plug>();
            GoMinus.AddComponent<Plug>();
            _v = new DCVoltageSource {maxVoltage = Voltage};
            _r = new SharpCircuit.Resistor(1);

            // The plus plug is the resistor's far end, not the source itself, so a wire across the
            // plugs meets the source through 1 Ω. The minus plug is the source's negative lead.
            Dictionary<GameObject, Circuit.Lead> pinToLead = new Dictionary<GameObject, Circuit.Lead>
            {
                {GoPlus, _r.leadOut},
                {GoMinus, _v.leadNeg}
            };

            foreach (KeyValuePair<GameObject, Circuit.Lead> pin in pinToLead)
            {
                pin.Key.GetComponent<Plug>().Init(CircuitElementId, pin.Value);
            }
        }

        public void AddCircuitElementTo(ref Circuit circuit)
        {
            circuit.AddElement(_v);
            circuit.AddElement(_r);
            circuit.Connect(_v.leadPos, _r.leadIn);
        }

        #endregion
    }
}
