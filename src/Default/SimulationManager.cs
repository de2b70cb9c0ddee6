/*
 * Starts, pauses and stops physics simulation for every ItemBase under the DynamicRoot, keeping
 * the Timer in step and raising OnActiveSimulation after each start or stop. The item list is
 * captured at start, so items added later are left out until the next start.
 */
namespace Default
{
    using System;

    public class SimulationManager : Singleton<SimulationManager>
    {
        private ItemBase[] _items;

        public static bool IsEnableSimulation { get; private set; } = false;
        public event Action<bool> OnActiveSimulation;

        private void StartSimulation()
        {
            _items = Singleton<DynamicRoot>.Instance.GetComponentsInChildren<ItemBase>();
            foreach (var item in _items)
            {
                item.MakeJoint();
                // Each item gets its joint before its simulation is enabled.
                item.EnableSimulation();
            }
            Singleton<Timer>.Instance.StartTimer();
            IsEnableSimulation = true;
        }

        private void StopSimulation()
        {
            // A stop while paused (repeat or exit from the control panel) gives back the time scale.
            PauseSimulation(false);
            IsEnableSimulation = false;
            // _items is null before the first start, and items destroyed since then are skipped.
            if (_items != null)
            {
                foreach (var item in _items)
                {
                    if(item != null)
                        item.DisableSimulation();
                }
            }
            Singleton<Timer>.Instance.StopTimer();
        }

        public void LaunchSimulation(bool value)
        {
            if (value)
            {
                StartSimulation();
            }
            else
            {
                StopSimulation();
            }
            OnActiveSimulation?.Invoke(value);
        }

        public void PauseSimulation(bool value)
        {
            // A pause before any start only reaches the Timer.
            if (_items != null)
            {
                foreach (var item in _items)
                {
                    item.PauseSimulation(value);
                }
            }
            Singleton<Timer>.Instance.PauseTimer(value);
        }
    }
}
