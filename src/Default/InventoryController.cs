/*
 * Connects the lab screen's panels to the item controller, gizmo, camera and simulation manager.
 * The constructor stores its dependencies and calls Init, which fills the header, task and
 * inventory panels and subscribes handlers to their events. Clicking an inventory entry creates an
 * item and hooks its own action menu and camera-view buttons; those then reselect the item and
 * toggle the action panel. Starting the simulation removes the item being placed and hides the
 * inventory, and stopping it brings the inventory back.
 */
using System;
using UnityEngine;
using Default.Core;
using Localization;

namespace Default
{
    public class InventoryController
    {
        /// <summary>
        /// Static, so listeners subscribe without holding an instance; it passes either the focused
        /// item's transform or a camera view's target.
        /// </summary>
        public static event Action<Transform> OnFocusZSpace;
        
        private readonly InventoryCore _inventoryCore;
        private readonly ExperimentTaskCore _experimentTaskCore;
        private readonly ItemController _itemController;
        private readonly CameraManager _cameraManager;
        private readonly Gizmo _gizmo;
        private readonly MouseHoverState _mouseHoverState;
        private readonly LabView _labView;
        
        public InventoryController(InventoryCore inventoryCore, ExperimentTaskCore experimentTaskCore, ItemController itemController, CameraManager cameraManager,
        Gizmo gizmo, MouseHoverState mouseHoverState, LabView labView)
        {
            _inventoryCore = inventoryCore;
            _experimentTaskCore = experimentTaskCore;
            _itemController = itemController;
            _cameraManager = cameraManager;
            _gizmo = gizmo;
            _mouseHoverState = mouseHoverState;
            _labView = labView;

            Init();
        }

        /// <summary>
        /// Public but already run by the constructor; a second call subscribes every handler again,
        /// so each event would fire its handler twice.
        /// </summary>
        public void Init()
        {
            // Name[0] is looked up by locale code; if the selected locale's code is absent, the
            // name for the locale at index 1 of AvailableLocales is used, and a missing key there
            // throws.
            if (_inventoryCore.Experiment.Name[0].ContainsKey(LocalizationSettings.SelectedLocale.Identifier.Code))
            {
                _labView.HeaderPanel.Constructor(_inventoryCore.Experiment.Name[0][LocalizationSettings.SelectedLocale.Identifier.Code], _inventoryCore.Experiment.Id);
            }
            else
            {
                _labView.HeaderPanel.Constructor(_inventoryCore.Experiment.Name[0][LocalizationSettings.AvailableLocales.Locales[1].Identifier.Code], _inventoryCore.Experiment.Id);
            }

            _labView.TaskPanel.Constructor(_inventoryCore.Experiment.Id,
                _experimentTaskCore.Task,
                _experimentTaskCore.FormulaData.TaskFormula,
                _experimentTaskCore.FormulaData.TaskConclusion,
                _experimentTaskCore.FormulaData.TaskVariable);

            _labView.InventoryPanel.InitPanel(_inventoryCore.InventoryData.InventoryItems);
            _labView.InventoryPanel.OnClickElmnt += InventoryPanel_OnClickElmnt;

            _labView.InventoryActPanel.OnDeactivatePanel += InventoryActPanel_OnDeactivatePanel;

            _labView.ControlAppPanel.OnClickElmnt += ControlAppPanel_OnClickElmnt;

            _labView.FooterPanel.SettingsPanel.elmntSimulation.OnPlaySimulation += SimulationLaunchElmnt_OnPlaySimulation;
            _labView.FooterPanel.SettingsPanel.elmntSimulation.OnPauseSimulation += SimulationLaunchElmnt_OnPauseSimulation;
            _labView.FooterPanel.SettingsPanel.OnMainView += SettingsPanel_OnMainView;
            _labView.FooterPanel.SettingsPanel.OnBoardView += SettingsPanel_OnBoardView;
            _labView.FooterPanel.SettingsPanel.OnCheckExperiment += CheckExperimentElmnt_OnClick;
            
            // The item controller is activated before its Constructor is called with the camera,
            // gizmo and hover state.
            _itemController.gameObject.SetActive(true);
            _itemController.Constructor(_cameraManager, _gizmo, _mouseHoverState);
            _itemController.OnEmptyClick += DeactivateInventoryActPanel;

            _gizmo.Constructor(_cameraManager.ExtendCamera.CustomCamera);
            _gizmo.OnFocus += Gizmo_OnFocus;
        }

        /// <summary>
        /// Reselecting first makes the clicked item the pointer's CurrentItem, which
        /// ItemControllerOnSelectInventory reads when it enables that item's panel.
        /// </summary>
        private void ActionsMenu_OnClick(ItemBase item, Transform parent)
        {
            ReselectItemByButtonRef(item);
            ItemControllerOnSelectInventory(item, parent);
        }

        /// <summary>
        /// Re-enables the current item's sim-mode panel, if it has one, before the item is
        /// deselected.
        /// </summary>
        private void InventoryActPanel_OnDeactivatePanel()
        {
            //  Deactivate panel actions when go back to selecting items
            if (!_itemController.ItemPointerInfo.IsItemNull() && _itemController.ItemPointerInfo.CurrentItem.itemData.InventoryActionsSimModePanel != null)
            {
                _itemController.ItemPointerInfo.CurrentItem.itemData.InventoryActionsSimModePanel.SetActive(true);
            }

            _itemController.DeselectSelectedItem();
        }

        /// <summary>
        /// Ignored when the simulation flag is off or the item is null. Example: with the panel
        /// showing item X, clicking Y reopens it for Y, while clicking X again clears currentItem
        /// and hides it.
        /// </summary>
        private void ItemControllerOnSelectInventory(ItemBase item, Transform parent) //Open Inventory Item Actions
        {
            if (!SimulationManager.IsEnableSimulation || item == null)
            {
                return;
            }

            if (!_labView.InventoryActPanel.IsShowingActions || (_labView.InventoryActPanel.currentItem != null &&  _labView.InventoryActPanel.currentItem != item ))
            {
                _labView.InventoryActPanel.Activate(item, parent);

                if (_itemController.ItemPointerInfo.CurrentItem.itemData.InventoryActionsSimModePanel != null)
                {
                    _itemController.ItemPointerInfo.CurrentItem.itemData.InventoryActionsSimModePanel.SetActive(true);
                }
            }
            else
            {
                _labView.InventoryActPanel.currentItem = null;
                DeactivateInventoryActPanel();
            }
        }

        /// <summary>
        /// Guarded so the empty-click event hides the panel only while it is actually showing.
        /// </summary>
        private void DeactivateInventoryActPanel()
        {
            if (_labView.InventoryActPanel.IsShowingActions)
            {
                _labView.InventoryActPanel.Deactivate();
            }
        }

        /// <summary>
        /// If a current item exists and its Id equals pointedItemId, nothing changes and the passed
        /// item is not applied; only a mismatch replaces it. With no current item, the passed item
        /// is set directly. In both cases a null argument throws when its itemData is read.
        /// </summary>
        public void ReselectItemByButtonRef(ItemBase inventory)
        {
            if (!_itemController.ItemPointerInfo.IsItemNull())
            {
                if (_itemController.ItemPointerInfo.CurrentItem.itemData.Id != _itemController.pointedItemId)
                {
                    _itemController.ItemPointerInfo.SetNullPointerItem();
                    _itemController.ItemPointerInfo.CurrentItem = inventory;
                    _itemController.pointedItemId = _itemController.ItemPointerInfo.CurrentItem.itemData.Id;
                }
            }
            else
            {
                _itemController.ItemPointerInfo.CurrentItem = inventory;
                _itemController.pointedItemId = _itemController.ItemPointerInfo.CurrentItem.itemData.Id;
            }
        }


        /// <summary>
        /// Assumes an item is pointed, since CurrentItem's transform and centre are read without a
        /// null check.
        /// </summary>
        private void Gizmo_OnFocus()
        {
            OnFocusZSpace?.Invoke(_itemController.ItemPointerInfo.CurrentItem.transform);
            _cameraManager.ExtendCamera.SetTargetPos(_itemController.ItemPointerInfo.CurrentItem.CenterItem);
        }

        private void SettingsPanel_OnMainView()
        {
            // View index 0 is used for the main view and index 1 for the board view.
            _cameraManager.ExtendCamera.SetView(0);
        }

        private void SettingsPanel_OnBoardView()
        {
            _cameraManager.ExtendCamera.SetView(1);
        }

        private void InventoryPanel_OnClickElmnt(Inventory item)
        {
           // The experiment Id is passed so the created item is tied to the current experiment.
           ItemBase itemBase = _itemController.ItemCreatorInfo.Create(item, _inventoryCore.Experiment.Id);
           
           if(itemBase.itemData.InventoryActionsSimModePanel != null){ // in not null - Created by inventory button, if its is null Created by data content
                // Each camera-view click both moves the camera and raises the z-space focus event
                // for the view's target.
                itemBase.itemData.InventoryActionsSimModePanel.CamView.OnClick += _cameraManager.ExtendCamera.SetView;
                itemBase.itemData.InventoryActionsSimModePanel.CamView.OnClick += CamViewOnClickInZSpace; //zspace
                itemBase.itemData.InventoryActionsSimModePanel.ActionsMenu.OnClick += ActionsMenu_OnClick;
           }
        }
        
        private void CamViewOnClickInZSpace(CameraViewSettings cameraViewSettings) => OnFocusZSpace?.Invoke(cameraViewSettings.Target);
        
        /// <summary>
        /// Repeat and ExitToMainMenu stop a running simulation before starting the scene coroutine
        /// without waiting for it; enum values not listed here do nothing.
        /// </summary>
        private void ControlAppPanel_OnClickElmnt(EControlApp controlApp)
        {
            switch (controlApp)
            {
                case EControlApp.Repeat:
                    if (SimulationManager.IsEnableSimulation)
                        Singleton<SimulationManager>.Instance.LaunchSimulation(false);
                    Singleton<Extensions.ExtensionCoroutine>.Instance.StartExtendedCoroutineNoWait(Singleton<ScenesManager>.Instance.CorReLoadLabScene());
                    break;
                case EControlApp.ExitToMainMenu:
                    if (SimulationManager.IsEnableSimulation)
                        Singleton<SimulationManager>.Instance.LaunchSimulation(false);
                    Singleton<Extensions.ExtensionCoroutine>.Instance.StartExtendedCoroutineNoWait(Singleton<ScenesManager>.Instance.CorBackToMainScene());
                    break;
                case EControlApp.ExitFromApp:
                    App.Instance.OnApplicationQuit();
                    break;
            }
        }

        /// <summary>
        /// Shows the results table and hides the inventory and task panels.
        /// </summary>
        private void CheckExperimentElmnt_OnClick()
        {
            _labView.TableResultPanel.Show();
            _labView.InventoryPanel.Hide();
            _labView.TaskPanel.Hide();
        }

        /// <summary>
        /// True deletes the item being placed and hides the inventory; false hides the action panel
        /// and shows the inventory. In both cases the value is then forwarded to LaunchSimulation.
        /// </summary>
        private void SimulationLaunchElmnt_OnPlaySimulation(bool value)
        {
            if (value)
            {
                _itemController.DeleteCreatedItem();
                _labView.InventoryPanel.Hide();
            }
            else
            {
                _labView.InventoryActPanel.Deactivate();
                _labView.InventoryPanel.Show();
            }
            Singleton<SimulationManager>.Instance.LaunchSimulation(value);
        }

        private void SimulationLaunchElmnt_OnPauseSimulation(bool value)
        {
            Singleton<SimulationManager>.Instance.PauseSimulation(value);
        }
    }
}
