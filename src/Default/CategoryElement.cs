/*
 * Drives one category toggle: it forwards toggle changes as OnClick with the category id, swaps
 * the default, active and inactive visuals, and shows the category name in the current locale.
 * Init wires the toggle listeners, SetText stores the per-locale names and keeps them refreshed on
 * locale changes, and Deactivate switches the element to its inactive look.
 */
using System;
using System.Collections.Generic;
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    public class CategoryElement : MonoBehaviour
    {
        [SerializeField] private Toggle toggle;
        [SerializeField] private TextMeshProUGUI[] tmpText;

        private int _categoryId;
        
        [SerializeField]
        private GameObject def;
        [SerializeField]
        private GameObject active;
        [SerializeField]
        private GameObject inactive;

        public event Action<int, bool> OnClick;
        
        private Dictionary<string, string> _localizedNames;

        public void Init()
        {
            // Clearing first keeps repeated Init calls from stacking listeners. It also drops any
            // Inactive listener added by Deactivate, so Deactivate must be called after Init.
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
        
        private void Inactive(bool value)
        {
            inactive.SetActive(!value);
        }

        private void OnValueChanged(bool value)
        {
            OnClick?.Invoke(_categoryId, value);
        }

        public void SetToggleGroup(ToggleGroup toggleGroup)
        {
            toggle.group = toggleGroup;
        }

        public void SetId(int elmntId)
        {
            _categoryId = elmntId;
        }

        public void SetText(Dictionary<string,string> dictionary)
        {
            _localizedNames = dictionary;
            // Registers for locale changes once, however often it is called; OnDestroy takes the
            // listener off again.
            LocalizationSettings.UnregisterListener(UpdateText);
            LocalizationSettings.RegisterListener(UpdateText);
            UpdateText();
        }

        private void OnDestroy()
        {
            LocalizationSettings.UnregisterListener(UpdateText);
        }

        /// <summary>
        /// Looks up the selected locale's code in the name dictionary. When that code is missing,
        /// the name for the second entry of AvailableLocales is used, and if that key is absent too
        /// the indexer throws. Every text slot gets the same string.
        /// </summary>
        private void UpdateText()
        {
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
        
        /// <summary>
        /// From here on Inactive replaces Def: switching the toggle on hides the inactive visual
        /// instead of the default one.
        /// </summary>
        public void Deactivate()
        {
            def.SetActive(false);
            inactive.SetActive(true);
            toggle.onValueChanged.RemoveListener(Def);
            toggle.onValueChanged.AddListener(Inactive);
        }
    }
}
