/*
 * JSON record for one "TextField" entry: a numeric id and a list of language-code-to-text maps.
 */
using System.Collections.Generic;
using Newtonsoft.Json;


namespace Localization
{
    public class TextField
    {
        [JsonProperty("id")]
        public int id;

        [JsonProperty("name")]
        public List<Dictionary<string, string>> name;
    }
}
