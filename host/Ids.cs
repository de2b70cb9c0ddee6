// The string ids (TextField of Physics_MainBase.json) of the scenes' fixed labels.
namespace Host
{
    internal static class Ids
    {
        public const int ChooseLanguage = 9001;
        public const int Continue = 9002;
    }
}
