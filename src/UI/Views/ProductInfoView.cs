/*
 * Fills the product info panel with the application version and fixed link and company texts, and
 * binds the close button to Hide.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    public class ProductInfoView : View
    {
        [SerializeField] private Button closeInfoButton;

        [SerializeField] private TextMeshProUGUI productVersion;
        [SerializeField] private TextMeshProUGUI productLink;
        [SerializeField] private TextMeshProUGUI companyName;

        private void Start()
        {
            productVersion.text = Application.version;
            productLink.text = "https://lannotix.example";
            companyName.text = "© Lannotix, 2020";

            // Clearing listeners first leaves exactly one Hide handler on the close button.
            closeInfoButton.onClick.RemoveAllListeners();
            closeInfoButton.onClick.AddListener(Hide);
        }
    }
}
