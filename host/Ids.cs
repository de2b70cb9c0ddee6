// The string ids (TextField of Physics_MainBase.json) of the scenes' fixed labels.
namespace Host
{
    internal static class Ids
    {
        public const int ChooseLanguage = 9001;
        public const int Continue = 9002;

        public const int LogIn = 9100, Email = 9101, Password = 9102, RememberMe = 9103, PasswordReset = 9104, SignUp = 9105,
            Demo = 9106, EmailTip = 9107, EmptyEmailTip = 9108, PasswordTip = 9109, Name = 9110, NameTip = 9111, Back = 9112,
            ActivationKey = 9113, ActivationKeyTip = 9114, Activate = 9115;

        public const int NotInDemo = 9200, Start = 9201, LogOut = 9202, Difficulty = 9203;
    }
}
