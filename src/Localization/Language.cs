/*
 * JSON record for one entry of the "lang" array, which LocalizationSettings turns into a Locale.
 */
using Newtonsoft.Json;
using Localization;
using UnityEngine;

namespace Localization
{
    public class Language
    {
        [JsonProperty("code")]
        public string code;
        
        [JsonProperty("name")] 
        public string name;
    }
}
