/*
 * Builds wires between plugs and manages their hover, selection and deletion. CreatePlugLine must
 * come before CreateWire: it starts a preview line and remembers the start plug. CreateWire turns
 * that preview into a Wire with a new id, subscribes to its events and stores it in Wires. The
 * hover and selection ids decide which material each wire's spline shows. Update deletes the
 * selected wire on the Delete key, or on a double tap or click counted by InputCheck.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Default
{
    public class WireManager : Singleton<WireManager>
    {
        [SerializeField] private GameObject _prefPlugLine;
        [SerializeField] private GameObject _prefWire;
        private PlugLine _plugLine;
        public Material _matNormal;
        public Material _matEnter;
        public Material _matSelect;

        /// <summary>
        /// Set by CreatePlugLine and read by CreateWire as the wire's first plug.
        /// </summary>
        private Plug _bufferStartPlug;
        public Dictionary<int, Wire> Wires;

        private int _counterId;
        /// <summary>
        /// -1 means none. _pendingId is the wire under the pointer; _enterId is the last hovered
        /// wire that took the hover material.
        /// </summary>
        private int _selectId = -1;
        private int _enterId = -1;
        private int _pendingId = -1;

        private bool _isEnter;

        void Start()
        {
            var plugLineGo = Instantiate(_prefPlugLine, transform, true);
            _plugLine = plugLineGo.GetComponent<PlugLine>();
            Wires = new Dictionary<int, Wire>();
        }

        private int _currentTapCount;
        private float _currentCooldownTime;

        private const int ToggleTapCount = 2;
        private const int ToggleTouchCount = 1;
        private const float CooldownTime = 0.8f;

        /// <summary>
        /// Counts single-finger touch starts as taps; returns true once two land within the
        /// cooldown window. While touches also press the mouse, MouseDelete counts them alone.
        /// </summary>
        private bool TouchDelete(int tapCount, float cooldownTime, bool resetCondition)
        {
            if (!Input.touchSupported || Input.simulateMouseWithTouches) return false;

            return InputCheck(Input.touchCount == ToggleTouchCount && Input.GetTouch(0).phase == TouchPhase.Began,
                              tapCount,
                              cooldownTime,
                              resetCondition);
        }

        private bool MouseDelete(int tapCount, float cooldownTime, bool resetCondition)
        {
            return InputCheck(Input.GetMouseButtonDown(0),
                              tapCount,
                              cooldownTime,
                              resetCondition);
        }

        /// <summary>
        /// Each press raises the count and restarts the cooldown, which then drops by the frame
        /// time. Example with 0.8 s: the first click leaves count 1 and returns false. A second
        /// click 0.3 s later makes the count 2, returns true and clears the counter. With no second
        /// click, the count resets after 0.8 s.
        /// </summary>
        private bool InputCheck(bool isPressed, int tapCount, float cooldownTime, bool resetCondition)
        {
            if (resetCondition)
            {
                _currentTapCount = 0;
                _currentCooldownTime = 0;
            }

            if (isPressed)
            {
                _currentTapCount++;
                _currentCooldownTime = cooldownTime;
            }

            _currentCooldownTime -= Time.deltaTime;
            if (_currentCooldownTime <= 0)
            {
                _currentTapCount = 0;
                _currentCooldownTime = 0;
            }

            if (_currentTapCount < tapCount)
                return false;

            _currentTapCount = 0;
            _currentCooldownTime = 0;

            return true;
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Delete))
            {
                OnDeleteWire(_selectId);
            }
            // A click made while no wire is under the pointer clears the selection.
            if (_pendingId == -1 && Input.GetMouseButtonDown(0))
            {
                OnDeselectWire();
            }
            // Touch and mouse share one counter, so a tap that also presses the mouse counts as
            // the mouse alone; deleting passes the selected id, not the hovered one.
            if (TouchDelete(
                ToggleTapCount,
                CooldownTime,
                _pendingId != _selectId && _pendingId > -1 && _selectId > -1)
            )
            {
                OnDeleteWire(_selectId);
            }
            
            if(MouseDelete(ToggleTapCount, 
                CooldownTime,
                _pendingId != _selectId && _pendingId > -1 && _selectId > -1)
            )
            {
                OnDeleteWire(_selectId);
            }
        }

        public void CreatePlugLine(Plug startPlug)
        {
            _plugLine.CreatePlugLine(startPlug.transform.GetChild(0));

            _bufferStartPlug = startPlug;
        }

        public void DisablePlugLine()
        {
            _plugLine.Disable();
        }

        public void CreateWire(Plug endPlug)
        {
            // The start point is read before the preview is disabled.
            var trans = _plugLine.GetStartPoint();

            _plugLine.Disable();

            var id = GenerateId();
            var wireGo = Instantiate(_prefWire, transform, true);
            var wire = wireGo.GetComponent<Wire>();

            wire.Spline.SetMaterial(_matNormal);
            wire.CreateWire(trans, endPlug.transform.GetChild(0));

            // The spline gets the same id, so its enter, exit and select events index Wires
            // directly.
            wire.Id = wire.Spline.Id = id;

            wire.SetPlugs(_bufferStartPlug, endPlug);

            wire.Spline.OnSelectWire += OnSelectWire;
            wire.Spline.OnEnterWire += OnEnterWire;
            wire.Spline.OnExitWire += OnExitWire;
            wire.OnDeleteWire += OnDeleteWire;
            Wires.Add(id, wire);
        }

        void OnEnterWire(int wireId)
        {
            _pendingId = wireId;
            // Hovering the selected wire keeps its selection material and leaves _enterId as it
            // was.
            if (wireId == _selectId) return;
            Wires[wireId].Spline.SetMaterial(_matEnter);
            _enterId = wireId;
            _isEnter = true;
        }

        void OnExitWire(int wireId)
        {
            _pendingId = -1;
            // Restores the last wire that took the hover material, unless the wire being left is
            // the selected one, which keeps its selection material.
            if (wireId != _selectId)
                Wires[_enterId].Spline.SetMaterial(_matNormal);
            _isEnter = false;
        }

        void OnSelectWire(int wireId)
        {
            if (_selectId != -1)
            {
                // The previous selection goes back to the normal material first; reselecting the
                // same wire simply reapplies the selection material.
                Wires[_selectId].Spline.SetMaterial(_matNormal);
            }
            Wires[wireId].Spline.SetMaterial(_matSelect);
            _selectId = wireId;
        }

        void OnDeselectWire()
        {
            // A click that lands while a wire is hovered does not deselect.
            if (_selectId == -1 || _isEnter)
                return;
            Wires[_selectId].Spline.SetMaterial(_matNormal);
            _selectId = -1;
        }

        /// <summary>
        /// Does nothing for no wire (-1) or while a simulation is running; unknown ids are
        /// ignored. A wire whose plug is gone asks for its own id.
        /// </summary>
        void OnDeleteWire(int wireId)
        {
            if (wireId == -1)
                return;

            if (SimulationManager.IsEnableSimulation)
                return;

            Wire wire;
            if (!Wires.TryGetValue(wireId, out wire))
                return;
            Destroy(wire.gameObject);

            // The selection is cleared whichever wire was removed.
            _selectId = -1;
            Wires.Remove(wireId);
        }

        int GenerateId()
        {
            // Ids start at 0 and only grow, so within int range a removed id is never handed out
            // again.
            return _counterId++;
        }
    }
}
