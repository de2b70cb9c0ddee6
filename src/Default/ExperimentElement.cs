/*
 * Drives one experiment toggle in the selection list: it forwards changes as OnClick with the
 * experiment id, swaps the default and active visuals, shows the difficulty level, and keeps the
 * experiment name in the current locale. Init wires the toggle, SetText stores the per-locale
 * names and subscribes to locale changes, and Deactivate locks the toggle in its inactive look.
 */
using System;
using System.Collections.Generic;
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    public class ExperimentElement : MonoBehaviour
    {
        [SerializeField] public Toggle toggle;
        [SerializeField] private TextMeshProUGUI[] difficultyLevel;
        [SerializeField] private TextMeshProUGUI[] tmpText;
        
        [SerializeField]
        private GameObject def;
        [SerializeField]
        private GameObject active;
        [SerializeField]
        private GameObject inactive;

        private int _experimentId;
        
        private Dictionary<string, string> _localizedNames;

        public event Action<int, bool> OnClick;

        public void Init()
        {
            // Removing all listeners first keeps a repeated Init from registering each handler
            // twice.
            toggle.onValueChanged.RemoveAllListeners();
            toggle.onValueChanged.AddListener(OnValueChanged);
            toggle.onValueChanged.AddListener(Active);
            toggle.onValueChanged.AddListener(Def);
        }
        
        private void Def(bool value)
        {
            def.SetActive(!value);
        }

        private void Active(bool value)
        {
            active.SetActive(value);
        }

        /// <summary>
        /// The first change on any toggle of the shared group turns off allowSwitchOff. After one
        /// experiment has been picked, the group can no longer return to having none selected by
        /// clicking.
        /// </summary>
        private void OnValueChanged(bool value)
        {
            if (toggle.group.allowSwitchOff)
            {
                toggle.group.allowSwitchOff = false;
            }
            OnClick?.Invoke(_experimentId, value);
        }

        public void SetToggleGroup(ToggleGroup toggleGroup)
        {
            toggle.group = toggleGroup;
        }

        public void SetId(int elmntId)
        {
            _experimentId = elmntId;
        }

        public void SetText(Dictionary<string,string> dictionary)
        {
            _localizedNames = dictionary;
            LocalizationSettings.UnregisterListener(UpdateText);
            LocalizationSettings.RegisterListener(UpdateText);
            UpdateText();
        }

        private void OnDestroy()
        {
            LocalizationSettings.UnregisterListener(UpdateText);
        }

        private void UpdateText()
        {
            // An element destroyed before it was ever active gets no OnDestroy; it takes its
            // listener off at the next locale change instead.
            if (this == null)
            {
                LocalizationSettings.UnregisterListener(UpdateText);
                return;
            }
            // Uses the selected locale's name, or else the name for the second entry of
            // AvailableLocales; if neither key is present the indexer throws KeyNotFoundException.
            for (int i = 0; i < tmpText.Length; i++)
            {
                if (_localizedNames.ContainsKey(LocalizationSettings.SelectedLocale.Identifier.Code))
                {
                    tmpText[i].text = _localizedNames[LocalizationSettings.SelectedLocale.Identifier.Code];
                }
                else
                {
                    tmpText[i].text = _localizedNames[LocalizationSettings.AvailableLocales.Locales[1].Identifier.Code];
                }
            }
        }

        public void SetDifficultyLevelText(string text)
        {
            for (int i = 0; i < difficultyLevel.Length; i++)
            {
                difficultyLevel[i].text = text;
            }
        }
        
        /// <summary>
        /// Only interactability changes; the listeners stay, so a programmatic isOn change would
        /// still raise OnClick.
        /// </summary>
        public void Deactivate()
        {
            def.SetActive(false);
            inactive.SetActive(true);
            toggle.interactable = false;
        }
    }
}
