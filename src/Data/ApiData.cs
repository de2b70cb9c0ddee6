/*
 * Central service settings: a base server URL, an app token and id, feedback mail addresses, and
 * endpoint paths built by prefixing ServerUrl. Everything except UpdateUrl is a compile-time
 * constant.
 */
using UnityEngine;

namespace Data
{
    public static class ApiData
    {
        /// <summary>
        /// This is the only assignable member here, and it stays null until some code sets it.
        /// </summary>
        public static string UpdateUrl;

        /// <summary>
        /// Every endpoint joins its path directly after this value, so it must not end with a
        /// slash. For example, KeyInfo becomes ServerUrl followed by /api/v2/key/info. Being const,
        /// the value is copied into any assembly that uses it.
        /// </summary>
        public const string ServerUrl = "https://api.example";
        public const string AppToken = "<APP_TOKEN>";
        public const string AppID = "<APP_ID>";

        public const string SenderEmailAddress = "feedback@mail.example";
        public const string SenderPassword = "<SENDER_PASSWORD>";
        public const string ReceiverEmailAddress = "support@mail.example";
        
        public const string NewsFeedUrl = "";

        /// <summary>
        /// GET
        /// {}
        /// </summary>
        public const string UnitInfo = ServerUrl + "/api/lannotix/nodes";
        
        /// <summary>
        /// GET
        /// https://api.example/api/v2/key/info
        /// </summary>
        public const string KeyInfo = ServerUrl + "/api/v2/key/info";
        
        /// <summary>
        /// POST
        /// https://api.example/api/v2/token/verify
        /// {
        ///     "activationKey":"XXXX-XXXXX-XXXXX-XXXXX"
        /// }
        /// </summary>
        public const string CheckKey = ServerUrl + "/api/v2/token/verify";
        
        /// <summary>
        /// POST
        /// {}
        /// </summary>
        public const string Login = ServerUrl + "/api/v3/auth/login";
        
        /// <summary>
        /// POST
        /// {}
        /// </summary>
        public const string Registration = ServerUrl + "/api/v3/auth/registration";
        
        /// <summary>
        /// POST
        /// {
        ///     "AppToken": "XXXX-XXXXX-XXXXX-XXXXX"
        ///	key: "XXXX-XXXXX-XXXXX-XXXXX"
        /// }
        /// </summary>
        public const string RegistrationKey = ServerUrl + "/api/v3/key/registration";
        
        /// <summary>
        /// POST
        /// https://api.example/api/v2/token/reset
        /// {
        ///     appID: "XXXX-XXXXX-XXXXX-XXXXX"
        ///	hddID: "XXXX-XXXXX-XXXXX-XXXXX"
        /// }
        /// </summary>
        public const string ResetToken = ServerUrl + "/api/v2/token/reset";
        
        public const string Version = ServerUrl + "/api/v3/product/version";

        /// <summary>
        /// Unlike the other paths this one ends with a slash, so text joined after it needs no
        /// leading slash.
        /// </summary>
        public const string Units = ServerUrl + "/units/";

        public const string CheckTranslation = ServerUrl + "/api/physics/check/status";
        public const string GetTranslation = ServerUrl + "/api/physics/get/translations";
        
        /// <summary>
        /// Matches the AppToken field name shown in the RegistrationKey request body.
        /// </summary>
        public const string AppTokenFieldName = "AppToken";
    }
}
