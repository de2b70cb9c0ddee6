/*
 * Validates a sign-up form of name, email and password as the user types, fading in a tip beside
 * any field whose text fails its rule. On submit it publishes a User built from the three fields
 * on the message bus. Awake clears and rebinds every listener, and the back button asks the bus to
 * show the log-in view. Submission is gated by three flags that only the check methods set.
 */
using System.Net.Mail;
using Core;
using Core.Activation;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using Unity.Sample.Core;

namespace UI.Views
{
    public class SignUpView : View
    {
        [SerializeField] private TMP_InputField nameInput;
        [SerializeField] private TMP_InputField emailInput;
        [SerializeField] private TMP_InputField passwordInput;

        [SerializeField] private Button signUpButton;
        [SerializeField] private Button backButton;

        [SerializeField] private CanvasGroup nameTip;
        [SerializeField] private CanvasGroup emailTip;
        [SerializeField] private CanvasGroup passwordTip;

        /// <summary>
        /// All three flags start false, so every field must be typed into before SignUp does
        /// anything.
        /// </summary>
        private bool isNickValid;
        private bool isEmailValid;
        private bool isPasswordValid;

        private void Awake()
        {
            RemoveAllListeners();

            nameInput.onValueChanged.AddListener(CheckNickname);
            emailInput.onValueChanged.AddListener(CheckEmail);
            passwordInput.onValueChanged.AddListener(CheckPassword);

            signUpButton.onClick.AddListener(SignUp);
            backButton.onClick.AddListener(() => Singleton<MessageBus>.Instance.onLogInViewShow());
        }

        public void SignUp()
        {
            // If any flag is false, the button does nothing and shows no message.
            if (!isNickValid || !isEmailValid || !isPasswordValid)
                return;

            // The User goes out on the same bus event the log-in form uses, with isDemo 0 and key
            // left unset.
            Core.Activation.User user = new Core.Activation.User()
            {
                username = nameInput.text,
                email = emailInput.text,
                password = passwordInput.text,
                isDemo = 0
            };

            Singleton<MessageBus>.Instance.onLoginBoxFormFilled(user);
        }

        /// <summary>
        /// Empty text hides the tip. One to four characters show it. Five or more, such as "abcde",
        /// are valid.
        /// </summary>
        private void CheckNickname(string val)
        {
            if (val.Length == 0)
            {
                TooltipHandler.ShowInputFieldTip(nameTip, false);
                isNickValid = false;
            }
            else if (val.Length < 5)
            {
                TooltipHandler.ShowInputFieldTip(nameTip, true);
                isNickValid = false;
            }
            else
            {
                TooltipHandler.ShowInputFieldTip(nameTip, false);
                isNickValid = true;
            }
        }

        /// <summary>
        /// There is no separate empty-field tip here; whether the MailAddress constructor throws is
        /// the only format test.
        /// </summary>
        private void CheckEmail(string val)
        {
            if (val.Length == 0)
            {
                TooltipHandler.ShowInputFieldTip(emailTip, false);
                isEmailValid = false;
                return;
            }

            try
            {
                MailAddress m = new MailAddress(val);
                TooltipHandler.ShowInputFieldTip(emailTip, false);
                isEmailValid = true;
            }
            catch (System.Exception)
            {
                TooltipHandler.ShowInputFieldTip(emailTip, true);
                isEmailValid = false;
            }
        }

        /// <summary>
        /// Passwords follow the same rule as the log-in form: at least six characters are needed,
        /// and empty text hides the tip.
        /// </summary>
        private void CheckPassword(string val)
        {
            if (val.Length == 0)
            {
                TooltipHandler.ShowInputFieldTip(passwordTip, false);
                isPasswordValid = false;
                return;
            }

            if (val.Length < 6)
            {
                TooltipHandler.ShowInputFieldTip(passwordTip, true);
                isPasswordValid = false;
                return;
            }

            TooltipHandler.ShowInputFieldTip(passwordTip, false);
            isPasswordValid = true;
        }

        private void RemoveAllListeners()
        {
            nameInput.onValueChanged.RemoveAllListeners();
            emailInput.onValueChanged.RemoveAllListeners();
            passwordInput.onValueChanged.RemoveAllListeners();


            signUpButton.onClick.RemoveAllListeners();
            backButton.onClick.RemoveAllListeners();
        }
    }
}
