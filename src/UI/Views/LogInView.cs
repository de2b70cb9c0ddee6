/*
 * Drives the log-in form: it validates the email and password as they are typed, fades error tips
 * in and out, and on submit builds a User and publishes it on the message bus. A demo button
 * publishes a fixed demo User the same way, and the sign-up button asks the bus for the sign-up
 * view. The remember-me toggle is loaded from and saved to the user config. Password reset posts
 * the email to a web endpoint in a coroutine, then shows a localized message box.
 */
using System.Collections;
using System.Net.Mail;
using Core;
using Core.Activation;
using TMPro;
using UI.Elements;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Default;

namespace UI.Views
{
    public class LogInView : View
    {
        [SerializeField] private TMP_InputField emailInput;
        [SerializeField] private TMP_InputField passwordInput;
        [SerializeField] private Toggle rememberMeToggle;

        [SerializeField] private Button demoButton;
        [SerializeField] private Button toSignUpViewButton;
        [SerializeField] private Button submitButton;
        [SerializeField] private Button passResetButton;

        [SerializeField] private CanvasGroup emailTip;
        [SerializeField] private CanvasGroup emptyEmailTip;
        [SerializeField] private CanvasGroup passwordTip;

        /// <summary>
        /// These flags are written by CheckEmail and CheckPassword. isEmailEmpty starts true, so
        /// pressing reset before typing anything shows the empty-email tip.
        /// </summary>
        private bool isEmailValid;
        private bool isPasswordValid;
        private bool isEmailEmpty = true;


        private void Awake()
        {
            RemoveAllListeners();

            passResetButton.onClick.AddListener(SendEmail);
            submitButton.onClick.AddListener(Login);
            demoButton.onClick.AddListener(Demo);

            emailInput.onValueChanged.AddListener(CheckEmail);
            passwordInput.onValueChanged.AddListener(CheckPassword);

            toSignUpViewButton.onClick.AddListener(() => Singleton<MessageBus>.Instance.onSignUpViewShow());

            // Listeners are cleared before isOn is set, so loading the saved value does not fire
            // the save handler below.
            rememberMeToggle.onValueChanged.RemoveAllListeners();

            // RememberMe is stored as text; any IntValue above zero turns the toggle on.
            rememberMeToggle.isOn = Data.AppData.RememberMe.IntValue > 0;
            
            rememberMeToggle.onValueChanged.AddListener(delegate(bool value)
            {
                // Each change writes "1" or "0" and saves the changed config vars to the user
                // config file right away.
                Data.AppData.RememberMe.Value = (value ? "1" : "0");
                Unity.Sample.Core.ConfigVar.SaveChangedVars(Data.PathData.UserConfigFilename);
            });
        }

        public void Login()
        {
            // Both flags must be true; if either is false, submit does nothing and shows no
            // message.
            if (!isEmailValid || !isPasswordValid) return;

            // On this path username is empty and key is "login"; SignUp builds its User without
            // setting key.
            Core.Activation.User user = new Core.Activation.User()
            {
                username = "",
                email = emailInput.text,
                password = passwordInput.text,
                key = "login",
                isDemo = 0
            };

            Singleton<MessageBus>.Instance.onLoginBoxFormFilled(user);
        }

        private void Demo()
        {
            // The demo User carries fixed credentials with isDemo set to 1, and skips the field
            // checks.
            Core.Activation.User user = new Core.Activation.User()
            {
                username = "Demo User",
                email = "demo_user@demo.example",
                password = "DEMO_PASSWORD",
                key = "login",
                isDemo = 1
            };

            Singleton<MessageBus>.Instance.onLoginBoxFormFilled(user);
        }

        /// <summary>
        /// An empty email shows the empty-email tip. A non-empty but invalid address returns
        /// silently. Only a valid address starts the reset request.
        /// </summary>
        public void SendEmail()
        {
            if (isEmailEmpty)
            {
                Utilities.TooltipHandler.ShowInputFieldTip(emptyEmailTip, true);
                return;
            }

            if (!isEmailValid) return;

            StartCoroutine(PostResetEmail());
        }

        /// <summary>
        /// Once the request completes, the same localized message is shown, and the request is then
        /// disposed.
        /// </summary>
        private IEnumerator PostResetEmail()
        {
            WWWForm postData = new WWWForm();
            postData.AddField("AppToken", "YOUR_APP_TOKEN");
            postData.AddField("email", emailInput.text);
            var www = UnityWebRequest.Post("https://accounts.example/api/wd/password/reset", postData);
            yield return www.SendWebRequest();
            Singleton<ModalDialogBox>.Instance.Show("", Localization.LocalizationSettings.GetLocalizedString(4170), ModalDialogBoxIcon.None, ModalDialogBoxButtons.Close);
            www.Dispose();
        }

        /// <summary>
        /// The empty-email tip is hidden on every keystroke. Empty text hides the format tip and
        /// marks the field empty. Otherwise MailAddress parsing decides validity: "a@b" passes,
        /// while "a@" throws and shows the tip.
        /// </summary>
        private void CheckEmail(string val)
        {
            Utilities.TooltipHandler.ShowInputFieldTip(emptyEmailTip, false);

            if (val.Length == 0)
            {
                Utilities.TooltipHandler.ShowInputFieldTip(emailTip, false);
                isEmailValid = false;
                isEmailEmpty = true;
                return;
            }

            try
            {
                // The parsed address is discarded; only whether the constructor throws matters.
                MailAddress m = new MailAddress(val);
                Utilities.TooltipHandler.ShowInputFieldTip(emailTip, false);
                isEmailValid = true;
                isEmailEmpty = false;
            }
            catch (System.Exception)
            {
                Utilities.TooltipHandler.ShowInputFieldTip(emailTip, true);
                isEmailValid = false;
                isEmailEmpty = false;
            }
        }

        /// <summary>
        /// Empty text hides the tip without passing. One to five characters show the tip. Six or
        /// more, such as "abcdef", pass.
        /// </summary>
        private void CheckPassword(string val)
        {
            if (val.Length == 0)
            {
                Utilities.TooltipHandler.ShowInputFieldTip(passwordTip, false);
                isPasswordValid = false;
                return;
            }

            if (val.Length < 6)
            {
                Utilities.TooltipHandler.ShowInputFieldTip(passwordTip, true);
                isPasswordValid = false;
                return;
            }

            Utilities.TooltipHandler.ShowInputFieldTip(passwordTip, false);
            isPasswordValid = true;
        }

        private void RemoveAllListeners()
        {
            submitButton.onClick.RemoveAllListeners();
            demoButton.onClick.RemoveAllListeners();
            emailInput.onValueChanged.RemoveAllListeners();
            passwordInput.onValueChanged.RemoveAllListeners();
            toSignUpViewButton.onClick.RemoveAllListeners();
        }
    }
}
