/*
 * Collects an activation key, checks its length as the user types, and publishes it on the message
 * bus when the activate button is pressed with a valid key. Awake clears and rebinds the
 * listeners. CheckNickname keeps _isKeyValid and the tip in step with the text, and Activate reads
 * that flag. The back button asks the bus to show the log-in view.
 */
using Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace UI.Views
{
    public class ActivationKeyView : View
    {
        [SerializeField] private CanvasGroup activationKeyTip;

        [SerializeField] private TMP_InputField activationKeyInput;
        [SerializeField] private Button activateButton;
        [SerializeField] private Button backButton;

        private bool _isKeyValid;

        private void Awake()
        {
            RemoveAllListeners();

            activationKeyInput.onValueChanged.AddListener(CheckNickname);
            activateButton.onClick.AddListener(Activate);

            backButton.onClick.AddListener(() => Singleton<MessageBus>.Instance.onLogInViewShow.Invoke());
        }

        private void Activate()
        {
            if (!_isKeyValid)
                return;

            Singleton<MessageBus>.Instance.onActivationKeyFilled.Invoke(activationKeyInput.text);
        }

        /// <summary>
        /// Empty text hides the tip but stays invalid. One to four characters, such as "abcd", show
        /// the tip. Five or more hide it and mark the key valid.
        /// </summary>
        private void CheckNickname(string val)
        {
            if (val.Length == 0)
            {
                TooltipHandler.ShowInputFieldTip(activationKeyTip, false);
                _isKeyValid = false;
            }
            else if (val.Length < 5)
            {
                TooltipHandler.ShowInputFieldTip(activationKeyTip, true);
                _isKeyValid = false;
            }
            else
            {
                TooltipHandler.ShowInputFieldTip(activationKeyTip, false);
                _isKeyValid = true;
            }
        }

        private void RemoveAllListeners()
        {
            activationKeyInput.onValueChanged.RemoveAllListeners();
            activateButton.onClick.RemoveAllListeners();
            backButton.onClick.RemoveAllListeners();
        }
    }
}
