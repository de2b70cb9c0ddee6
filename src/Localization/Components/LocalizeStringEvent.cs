/*
 * Keeps a TextMeshPro label showing the localized text for a numeric id, and refreshes it once
 * localization has loaded and again whenever LocalizationSettings raises a locale change.
 */
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Localization.Components
{
    public class LocalizeStringEvent : MonoBehaviour
    {
        
        public TextMeshProUGUI textMeshPro;
        public LocalizedString stringReference = new LocalizedString() {id = 0};
        
        private void OnEnable()
        {
            if (LocalizationSettings.IsLoaded)
            {
                UpdateString();
            }
            LocalizationSettings.RegisterListener(UpdateString);
        }

        /// <summary>
        /// OnEnable runs first; if data wasn't loaded then, this polls once per frame until it is
        /// and fills in the text.
        /// </summary>
        private async void Start()
        {
            while (!LocalizationSettings.IsLoaded)
            {
                await Task.Yield();
            }
            UpdateString();
        }

        private void OnDisable()
        {
            LocalizationSettings.UnregisterListener(UpdateString);
        }

        private void UpdateString()
        {
            stringReference.Value = LocalizationSettings.GetLocalizedString(stringReference.id);
            textMeshPro.text = stringReference.Value;

            // Rebuilds the layout at once so the label's size fits the new text in the same frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(textMeshPro.rectTransform);
        }
    }
    
    [System.Serializable]
    public class LocalizedString
    {
        /// <summary>
        /// Key into the string database; Value holds the last text looked up.
        /// </summary>
        public int id;
        public string Value { get; set; }
    }
}
