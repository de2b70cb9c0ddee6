/*
 * A tool bar for the item editor. InitManagePanel wires the buttons: the physics button toggles
 * play and swaps its icon, and the create, transform, settings and delete buttons raise
 * OnItemStage with their mode. The notebook button toggles a flag that is sent through OnNotebook.
 * InitManagePanel also hooks the button highlight to OnItemStage and starts in Create mode, so it
 * must run before SetItemStage is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    public class ItemPanel : MonoBehaviour
    {
        [SerializeField] private GameObject _root;
        [SerializeField] private ExitToMainSceneElmnt _appSettingsPanel;
        [SerializeField] private Button _btnPlayPhysics;
        [SerializeField] private Button _btnCreate;
        [SerializeField] private Button _btnTransform;
        [SerializeField] private Button _btnSettings;
        [SerializeField] private Button _btnDelete;
        [SerializeField] private Button _btnNotebook;
        private Color _colorSource;
        private Color _colorSelect;
        private Dictionary<EInventoryLaunchMode, Button> _btnItemStates;
        [SerializeField] private Sprite _sprtStopPhysics;
        private Sprite _sprtPlayPhysics;
        private bool _isPlayPhysic;
        private bool _isNotebook;

        public event Action<bool> OnPlayPhysics;
        public event Action<EInventoryLaunchMode> OnItemStage;
        public event Action<bool> OnNotebook;

        public ExitToMainSceneElmnt AppSettingsPanel => _appSettingsPanel;

        private void Update()
        {
            // Space presses the physics button through its onClick, so the shortcut takes the same
            // toggle path as a click.
            if (Input.GetKeyDown(KeyCode.Space))
            {
                _btnPlayPhysics.onClick.Invoke();
            }
        }

        public void SetActivePanel(bool value)
        {
            _root.SetActive(value);
        }

        public void InitManagePanel()
        {
            _btnPlayPhysics.onClick.AddListener(() =>
            {
                // The flag is flipped before the event is raised, so listeners get the new state:
                // the first press sends true, and so does the first notebook press below.
                _isPlayPhysic = !_isPlayPhysic;
                OnPlayPhysics?.Invoke(_isPlayPhysic);

                ChangeSpritePlayStopPhysics(_isPlayPhysic);
            });

            _btnCreate.onClick.AddListener(() =>
            {
                OnItemStage?.Invoke(EInventoryLaunchMode.Create);
            });

            _btnTransform.onClick.AddListener(() =>
            {
                OnItemStage?.Invoke(EInventoryLaunchMode.Transform);
            });

            _btnSettings.onClick.AddListener(() =>
            {
                OnItemStage?.Invoke(EInventoryLaunchMode.Settings);
            });

            _btnDelete.onClick.AddListener(() =>
            {
                OnItemStage?.Invoke(EInventoryLaunchMode.Erase);
            });

            _btnNotebook.onClick.AddListener(() =>
            {
                _isNotebook = !_isNotebook;
                OnNotebook?.Invoke(_isNotebook);
            });

            // Every stage change, whether from a button or from SetItemStage, recolours the
            // buttons.
            OnItemStage += (itemStage) =>
            {
                SelectItemState(itemStage);
            };

            // Raised after the hook above, so Create starts highlighted and listeners learn the
            // first mode.
            SetItemStage(EInventoryLaunchMode.Create);
        }

        private void ChangeSpritePlayStopPhysics(bool value)
        {
            // While physics runs the button shows the stop icon, and the play icon otherwise.
            if (value)
            {
                _btnPlayPhysics.image.sprite = _sprtStopPhysics;
            }
            else
            {
                _btnPlayPhysics.image.sprite = _sprtPlayPhysics;
            }
        }

        private void SelectItemState(EInventoryLaunchMode itemStage)
        {
            // All buttons are reset first, so only the chosen mode's button stays highlighted.
            foreach (var btnItemState in _btnItemStates)
            {
                btnItemState.Value.image.color = _colorSource;
            }

            _btnItemStates[itemStage].image.color = _colorSelect;
        }

        public void SetItemStage(EInventoryLaunchMode itemMode)
        {
            // Called without a null check, so it relies on the subscriber that InitManagePanel
            // adds.
            OnItemStage(itemMode);
        }
    }
}
