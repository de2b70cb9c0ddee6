/*
 * Fills a dropdown with the available locale names, preselects the current locale, and switches
 * the selected locale whenever the user picks another entry.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Localization;

namespace UI.Components
{
    public class LocaleDropdown : MonoBehaviour
    {
        [SerializeField] private TMP_Dropdown dropdown;
        
        private void Start()
        {
            List<TMP_Dropdown.OptionData> options = new();
            int selected = 0;
            for (int i = 0; i < LocalizationSettings.AvailableLocales.Locales.Count; i++)
            {
                Locale locale = LocalizationSettings.AvailableLocales.Locales[i];
                // Compares by reference. If no locale matches, index 0 stays selected and the
                // first locale is applied.
                if (LocalizationSettings.SelectedLocale == locale)
                {
                    selected = i;
                }
                options.Add(new TMP_Dropdown.OptionData(locale.Name));
            }

            dropdown.options = options;
            LocaleSelected(selected);
            dropdown.value = selected;

            // The listener is added after the value is set, so that assignment doesn't cause a
            // second locale change.
            dropdown.onValueChanged.AddListener(LocaleSelected);
        }

        private void LocaleSelected(int index)
        {
            LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[index];
        }
    }
}
