// The welcome screen's sub-views after the language setup: loading, log in, sign up and the
// activation key, with their labels, button captions and the tips they fade in (transparent at
// load). The serialized-field rule makes the loading text.
using TMPro;
using UI.Views;
using UnityEngine;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// Fills the welcome screen's sub-views: Build makes each view under the welcome object, stores
    /// it in its WelcomeView field, then adds its parts through three helpers. Input makes a
    /// labelled input field and its tip, Tip makes a CanvasGroup holding a label, and Caption makes
    /// a captioned button. Each helper hands what it made to Set under a field name, so every name
    /// passed in must match a field on that view.
    /// </summary>
    internal static class WelcomeViews
    {
        public static void Build(GameObject welcome, WelcomeView view)
        {
            view.loadingView = View<LoadingView>(welcome, "LoadingView");

            var login = view.logInView = View<LogInView>(welcome, "LogInView");
            Label(login.gameObject, "Title", Ids.LogIn);
            Input(login, "email", Ids.Email, Ids.EmailTip);
            // A second email tip under its own field, beside the "emailTip" that Input just made.
            Tip(login, "emptyEmailTip", Ids.EmptyEmailTip);
            Input(login, "password", Ids.Password, Ids.PasswordTip);
            // The toggle is built here rather than by a helper: it is neither an input nor a
            // button, but it still gets a "Label" child and is set under its own object name.
            var remember = Child<UnityEngine.UI.Toggle>(login.gameObject, "rememberMeToggle");
            Label(remember.gameObject, "Label", Ids.RememberMe);
            Set(login, "rememberMeToggle", remember);
            // The submit button shares its caption id with the view's title.
            Caption(login, "submitButton", Ids.LogIn);
            Caption(login, "passResetButton", Ids.PasswordReset);
            Caption(login, "toSignUpViewButton", Ids.SignUp);
            Caption(login, "demoButton", Ids.Demo);

            var signUp = view.signUpView = View<SignUpView>(welcome, "SignUpView");
            Label(signUp.gameObject, "Title", Ids.SignUp);
            Input(signUp, "name", Ids.Name, Ids.NameTip);
            Input(signUp, "email", Ids.Email, Ids.EmailTip);
            Input(signUp, "password", Ids.Password, Ids.PasswordTip);
            Caption(signUp, "signUpButton", Ids.SignUp);
            Caption(signUp, "backButton", Ids.Back);

            var key = view.activationKeyView = View<ActivationKeyView>(welcome, "ActivationKeyView");
            Input(key, "activationKey", Ids.ActivationKey, Ids.ActivationKeyTip);
            Caption(key, "activateButton", Ids.Activate);
            Caption(key, "backButton", Ids.Back);
        }

        // The input field "{name}Input" with its label, and its tip "{name}Tip".
        private static void Input(Component view, string name, int textId, int tipId)
        {
            // For example, "email" gives the child and field "emailInput" and the tip "emailTip".
            var input = Child<TMP_InputField>(view.gameObject, name + "Input");
            Label(input.gameObject, "Label", textId);
            Set(view, name + "Input", input);
            Tip(view, name + "Tip", tipId);
        }

        private static void Tip(Component view, string field, int textId)
        {
            var tip = Child<CanvasGroup>(view.gameObject, field);
            tip.alpha = 0f;
            Label(tip.gameObject, "Text", textId);
            Set(view, field, tip);
        }

        /// <summary>
        /// The button's object is named after the field it fills.
        /// </summary>
        private static void Caption(Component view, string field, int textId) =>
            Set(view, field, Button(view.gameObject, field, textId));
    }
}
