/*
 * Groups references to the five welcome-flow views: language setup, log-in, sign-up, activation
 * key and loading.
 */
namespace UI.Views
{
    public class WelcomeView : View
    {
        public LanguageSetupView languageSetupView;
        public LogInView logInView;
        public SignUpView signUpView;
        public ActivationKeyView activationKeyView;
        public LoadingView loadingView;
    }
}
