/*
 * Owns the SharpCircuit Circuit and runs it while the SimulationManager's OnActiveSimulation event
 * says the simulation is active. On enable it collects every created item that implements
 * ICircuitElement, builds a fresh circuit from those items and the WireManager's wires, and then
 * ticks it once per frame. On disable it resets all elements and ticks once more so the circuit
 * settles. Any solver exception during a frame stops the simulation.
 */
using SharpCircuit;
using System;
using System.Collections.Generic;
using Default;
using GameFramework;
using UnityEngine;

namespace Items.Electricity.Core
{
    public class CircuitManager : Singleton<CircuitManager>
    {
        public Circuit circuit = new Circuit();

        private bool _isEnableSimulation;

        private readonly List<ICircuitElement> _circuitElements = new List<ICircuitElement>();

        private void Start()
        {
            Singleton<SimulationManager>.Instance.OnActiveSimulation += SetSimulationActive;
        }

        private void SetSimulationActive(bool value)
        {
            if (value)
            {
                EnableSimulation();
            }
            else
            {
                DisableSimulation();
            }
        }

        private void EnableSimulation()
        {
            // The list is rebuilt on every start, so items placed or removed since the last run
            // are picked up.
            _circuitElements.Clear();
            foreach (ItemBase item in Singleton<ItemController>.Instance.ItemCreatorInfo.CreatedInventory
                .Inventories)
            {
                if (item is ICircuitElement circuitElement)
                {
                    _circuitElements.Add(circuitElement);
                }
            }

            Init();
            _isEnableSimulation = true;
        }

        private void DisableSimulation()
        {
            foreach (SharpCircuit.ICircuitElement circuitElement in circuit.elements)
            {
                circuitElement.reset();
            }

            _isEnableSimulation = false;
            // Re-analysis and a time reset come before the single tick so the reset elements
            // settle. A failure there is only logged.
            circuit.needAnalyze();
            circuit.resetTime();
            try
            {
                circuit.doTick();
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }

        private void Init()
        {
            // A new Circuit drops the elements and connections of the previous run. Elements are
            // added first, then the wires join their plugs' leads.
            circuit = new Circuit();

            foreach (ICircuitElement circuitElement in _circuitElements)
            {
                circuitElement.AddCircuitElementTo(ref circuit);
            }

            foreach (KeyValuePair<int, Default.Wire> wire in Singleton<WireManager>.Instance.Wires)
            {
                circuit.Connect(wire.Value.PlugA.Lead, wire.Value.PlugB.Lead);
            }
        }

        private void Update()
        {
            if (_isEnableSimulation)
            {
                try
                {
                    circuit.doTick();
                }
                
                catch (Exception e)
                {
                    // Both branches stop the simulation and log the message. The zero-resistance
                    // loop is only named separately.
                    switch (e.Message)
                    {
                        case "Voltage source/wire loop with no resistance!":
                            Singleton<SimulationManager>.Instance.LaunchSimulation(false);
                            Debug.Log(e.Message);
                            break;
                        default:
                            Singleton<SimulationManager>.Instance.LaunchSimulation(false);
                            Debug.Log(e.Message);
                            break;
                    }
                }
                finally
                {
                    // Runs after every tick, whether it succeeded or failed, so each frame's tick
                    // starts from a fresh analysis.
                    circuit.needAnalyze();
                }
            }
        }
    }
}
