/*
 * Wires a log-out button to the scenes manager's LogOut and shows or hides the button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    public class AccountView : MonoBehaviour
    {
        [SerializeField] private Button logOutButton;

        /// <summary>
        /// Clearing listeners first keeps repeated Init calls from stacking duplicate LogOut
        /// handlers.
        /// </summary>
        public void Init()
        {
            logOutButton.onClick.RemoveAllListeners();
            logOutButton.onClick.AddListener(Singleton<Default.ScenesManager>.Instance.LogOut);
        }

        public void SetActive(bool value)
        {
            logOutButton.gameObject.SetActive(value);
        }
    }
}
