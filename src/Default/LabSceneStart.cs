/*
 * Sets up the lab scene's item systems for one experiment: an InventoryCore and an
 * ExperimentTaskCore are built from the experiment first, then handed with the scene's controllers
 * and views to a new InventoryController. Constructor is the path ScenesManager takes after
 * loading the lab scene; it also points the system buttons at the control panel. InitTest builds
 * the same objects from an experiment id through its own ExperimentManagerCore and then prepares
 * the room scene itself.
 */
using Default.Core;
using UI.Elements;
using UI.Views;
using UnityEngine;
using Utilities;

namespace Default
{
    public class LabSceneStart : MonoBehaviour
    {
        [SerializeField] private LabView _uiManager;
        [SerializeField] private ItemController _itemController;
        [SerializeField] private CameraManager _cameraManager;
        [SerializeField] private Gizmo _gizmo;
        [SerializeField] private MouseHoverState _mouseHoverState;

        private InventoryCore _inventoryCore;
        private ExperimentTaskCore _experimentTaskCore;

        private InventoryController _inventoryController;
        private ElectricCircuitCore _electricCircuitCore;

        public void InitTest(int experimentId)
        {
            ExperimentManagerCore experimentManagerCore = new ExperimentManagerCore();
            experimentManagerCore.Init();
            // The cores below read the static ExperimentManagerCore.Experiment, not this instance,
            // and only after SetExperiment has run.
            experimentManagerCore.SetExperiment(experimentId);
            _inventoryCore = new InventoryCore();
            _inventoryCore.Constructor(ExperimentManagerCore.Experiment);
            _experimentTaskCore = new ExperimentTaskCore();
            _experimentTaskCore.Constructor(ExperimentManagerCore.Experiment);
            _inventoryController = new InventoryController(_inventoryCore, _experimentTaskCore, _itemController, 
                _cameraManager, _gizmo, _mouseHoverState, _uiManager);
            _electricCircuitCore = new ElectricCircuitCore();
            // FindObjectOfType returns null when no RoomSceneStart is loaded, so the room scene
            // must already be open.
            FindObjectOfType<RoomSceneStart>().Constructor(experimentId);
        }

        public void Constructor(Experiment experiment)
        {
            // init system buttons
            Singleton<SystemButtons>.Instance.Init(_uiManager.ControlAppPanel.Show);
            // inventory
            _inventoryCore = new InventoryCore();
            _inventoryCore.Constructor(experiment);
            // experimentTask
            _experimentTaskCore = new ExperimentTaskCore();
            _experimentTaskCore.Constructor(experiment);
            // init InventoryController
            _inventoryController = new InventoryController(_inventoryCore, _experimentTaskCore, _itemController,
                _cameraManager, _gizmo, _mouseHoverState, _uiManager);
            _electricCircuitCore = new ElectricCircuitCore();
        }
    }
}
