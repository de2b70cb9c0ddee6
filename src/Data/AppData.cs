/*
 * Holds application-wide state as static members: a demo/normal mode switch, an initialization
 * flag, an update version string, and a set of ConfigVar fields. Each ConfigVar is described only
 * by its attribute, which gives its name, a string default and the Save flag. The class has no
 * logic beyond the mode switch, so callers read and assign these statics directly.
 */
using Unity.Sample.Core;

namespace Data
{
    public static class AppData
    {
        /// <summary>
        /// Plain static with no default; it stays null until some caller assigns it.
        /// </summary>
        public static string UpdateVersion;

        /// <summary>
        /// Backing flag for IsDemo; it starts false, so the app is in normal mode until SetDemoMode
        /// runs.
        /// </summary>
        private static bool _isDemo;

        /// <summary>
        /// Every ConfigVar here carries the Save flag, and every default is a string, including
        /// numeric ones such as "1" or "-1".
        /// </summary>
        [ConfigVar(Name = "localization.language",
            DefaultValue = "none",
            Flags = ConfigVar.Flags.Save,
            Description = "changes selected language")]
        public static ConfigVar SelectedLocaleConfig;

        [ConfigVar(Name = "localization.uitransmoddate",
                   DefaultValue = "none",
                   Flags = ConfigVar.Flags.Save,
                   Description = "stores ui translations modified date")]
        public static ConfigVar InterfaceTranslationsModifiedDate;

        [ConfigVar(Name = "config.rememberme",
            DefaultValue = "1",
            Description = "Changes login remember me option",
            Flags = ConfigVar.Flags.Save)]
        public static ConfigVar RememberMe;

        [ConfigVar(Name = "config.ignorerememberme",
            DefaultValue = "0",
            Description = "Flag for looking or ignore rememberme option",
            Flags = ConfigVar.Flags.Save)]
        public static ConfigVar IgnoreRememberMe;

        [ConfigVar(Name = "settings.postprocessing",
            DefaultValue = "1",
            Description = "",
            Flags = ConfigVar.Flags.Save)]
        public static ConfigVar PostProcessing;

        [ConfigVar(Name = "settings.reflections",
            DefaultValue = "1",
            Description = "",
            Flags = ConfigVar.Flags.Save)]
        public static ConfigVar Reflections;

        [ConfigVar(Name = "settings.vsync",
            DefaultValue = "1",
            Description = "",
            Flags = ConfigVar.Flags.Save)]
        public static ConfigVar VSync;

        /// <summary>
        /// Resolution, graphics quality and texture quality share the same "-1" default, while the
        /// on/off settings default to "1".
        /// </summary>
        [ConfigVar(Name = "settings.resolution",
            DefaultValue = "-1",
            Description = "",
            Flags = ConfigVar.Flags.Save)]
        public static ConfigVar Resolution;

        [ConfigVar(Name = "settings.qualitygraphics",
                   DefaultValue = "-1",
            Description = "",
            Flags = ConfigVar.Flags.Save)]
        public static ConfigVar GraphicsQuality;

        [ConfigVar(Name = "settings.qualitytexture",
                   DefaultValue = "-1",
            Description = "",
            Flags = ConfigVar.Flags.Save)]
        public static ConfigVar TextureQuality;

        [ConfigVar(Name = "settings.fullscreen",
                   DefaultValue = "1",
            Description = "",
            Flags = ConfigVar.Flags.Save)]
        public static ConfigVar Fullscreen;

        /// <summary>
        /// Receiver email and app version default to an empty string rather than "none", unlike the
        /// localization entries.
        /// </summary>
        [ConfigVar(Name = "settings.email.receiver",
                   DefaultValue = "",
                   Description = "",
                   Flags = ConfigVar.Flags.Save)]
        public static ConfigVar ReceiverEmail;

        [ConfigVar(Name = "app.version",
                   DefaultValue = "",
                   Description = "",
                   Flags = ConfigVar.Flags.Save)]
        public static ConfigVar AppVersion;
        
        /// <summary>
        /// Settable by any caller; nothing in this class changes it.
        /// </summary>
        public static bool IsInitialized { get; set; }

        public static bool IsDemo => _isDemo;

        /// <summary>
        /// Demo mode is switched only through these two methods; IsDemo has no setter.
        /// </summary>
        public static void SetDemoMode() => _isDemo = true;

        public static void SetNormalMode() => _isDemo = false;
    }
}
