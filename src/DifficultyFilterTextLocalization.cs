/*
 * Re-localizes the dropdown's first option each time the localization settings notify their
 * listeners, and keeps the shown caption in step with it.
 */
using TMPro;
using UnityEngine;
using Localization;

    public class DifficultyFilterTextLocalization : MonoBehaviour
    {
        [SerializeField] private TMP_Dropdown m_Dropdown;
        
        private void Awake()
        {
            // OnDestroy removes the listener again.
            LocalizationSettings.RegisterListener(UpdateText);
        }

        private void OnDestroy()
        {
            LocalizationSettings.UnregisterListener(UpdateText);
        }

        private void UpdateText()
        {
            
            // Only option 0 is rewritten. The caption is set separately when that option is
            // selected, because changing an option's text alone leaves the displayed caption as it
            // was.
            m_Dropdown.options[0].text = LocalizationSettings.GetLocalizedString(0); //All
            if (m_Dropdown.value == 0)
            {
                m_Dropdown.captionText.text = LocalizationSettings.GetLocalizedString(0);
            }
        }
        
    }
