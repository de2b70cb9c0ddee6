/*
 * Builds the control panel's action list when the panel wakes: one button per EControlApp action,
 * each labelled from the localization string table, placed under a container and kept in
 * ControlAppElmnts by action. A click on any button is passed up through OnClickElmnt with its
 * action, so listeners subscribe to the panel rather than to single buttons. The close button
 * hides the panel.
 */
using System;
using System.Collections.Generic;
using UI.Elements;
using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    public class ControlAppPanel : View
    {
        [SerializeField]
        private GameObject _prefControlAppElmnt;
        [SerializeField]
        private Transform _container;
        [SerializeField] private Button closeButton;

        public event Action<EControlApp> OnClickElmnt;

        public Dictionary<EControlApp, ControlAppElmnt> ControlAppElmnts;

        private void Awake()
        {
            closeButton.onClick.RemoveAllListeners();
            closeButton.onClick.AddListener(Hide);
            InitPanel();
        }

        private void InitPanel()
        {
            // The order of this array is the order the buttons appear under the container, and the
            // labels are read only once, during Awake.
            var cells = new ControlAppCell<EControlApp, string>[]
            {
                new ControlAppCell<EControlApp, string>(EControlApp.Repeat, Localization.LocalizationSettings.GetLocalizedString(3754)),
                new ControlAppCell<EControlApp, string>(EControlApp.ExitToMainMenu, Localization.LocalizationSettings.GetLocalizedString(3755)),
                new ControlAppCell<EControlApp, string>(EControlApp.ExitFromApp, Localization.LocalizationSettings.GetLocalizedString(3756)),
            };

            ControlAppElmnts = new Dictionary<EControlApp, ControlAppElmnt>();

            for (int i = 0; i < cells.Length; i++)
            {
                GameObject elmnt = Instantiate(_prefControlAppElmnt, _container, false);
                ControlAppElmnt controlAppElmnt = elmnt.GetComponent<ControlAppElmnt>();
                controlAppElmnt.SetType(cells[i].ControlApp);
                controlAppElmnt.SetText(cells[i].Text);
                controlAppElmnt.OnClick += Elmnt_OnClick;
                // Dictionary.Add throws on a repeated key, so each action may appear only once in
                // cells.
                ControlAppElmnts.Add(cells[i].ControlApp, controlAppElmnt);
            }
        }

        private void Elmnt_OnClick(EControlApp controlApp)
        {
            OnClickElmnt?.Invoke(controlApp);
        }
    }
}
