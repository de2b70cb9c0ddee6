/*
 * JSON-mapped formula with a string id and name; Expression is read from the "en" key.
 */
using Newtonsoft.Json;

namespace Default
{
    [System.Serializable]
    public class TaskFormula
    {
        [JsonProperty("id")]
        public string Id;
        [JsonProperty("name")]
        public string Name;        
        [JsonProperty("en")]
        public string Expression;
    }
}
