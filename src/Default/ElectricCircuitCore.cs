/*
 * Turns two plug clicks into a wire. The first click stores the plug as pending and shows a plug
 * line; the second creates a wire through WireManager unless one already joins the two plugs, then
 * resets. Clicking the same plug, or another plug of the same circuit element, cancels the
 * selection, as does ItemController's miss event.
 */
using System.Linq;

namespace Default
{
    public class ElectricCircuitCore
    {
        private Plug _current; 
        private Plug _previous;
        private bool _isPending; //Отображается, удерживается
        
        public ElectricCircuitCore()
        {
            Init();
        }

        /// <summary>
        /// Subscriptions are made once, from the constructor, on the ItemController singleton.
        /// </summary>
        private void Init()
        {
            Singleton<ItemController>.Instance.OnSelectPlug += GetPlug;
            Singleton<ItemController>.Instance.OnMissPlug += ResetSelectPlug;
        }

        /// <summary>
        /// Example: clicking plug A stores it as _previous and draws a line; clicking plug B on
        /// another element creates a wire A–B and clears both fields.
        /// </summary>
        public void GetPlug(Plug plug)
        {
            _current =  plug;

            //Block click one plug and cancel choose plug
            if (_previous != null) 
                if (_previous == _current || (_previous != null && _previous.CircuitElementId == _current.CircuitElementId))
                {
                    ResetSelectPlug();
                    return;
                }
            
            if (!_isPending)
            {
                _isPending = true;
                _previous = plug;
                Singleton<WireManager>.Instance.CreatePlugLine(plug);
            }
            else
            {
                // is node exist - если нет, то создать провод!
                if (!IsNodeExist(_current, _previous))
                {
                    Singleton<WireManager>.Instance.CreateWire(plug);
                }

                ResetSelectPlug();
            }
        }

        /// <summary>
        /// Checks both orientations, so a wire stored as B–A also counts as a connection for A–B.
        /// </summary>
        private bool IsNodeExist(Plug plugCurrent, Plug plugPrevious)
        {
            bool isNodeExist = false;
            //   If exist connection between two wires - return
            if (Singleton<WireManager>.Instance.Wires.Values.FirstOrDefault(wire =>
                    (wire.PlugA == plugPrevious && wire.PlugB == plugCurrent) ||
                    (wire.PlugA == plugCurrent  && wire.PlugB == plugPrevious)) != null)
            {
                isNodeExist = true;
            }
            
            return isNodeExist;
        }

        /// <summary>
        /// Shared by the cancel path, the completed-wire path and the miss event; it hides the
        /// pending plug line in every case.
        /// </summary>
        public void ResetSelectPlug()
        {
            _isPending = false; 
            _current = _previous = null;
            Singleton<WireManager>.Instance.DisablePlugLine();
        }
    }
}
