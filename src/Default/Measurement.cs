/*
 * Maps a JSON measurement with an id and a list of string-keyed name dictionaries.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Default
{
    [System.Serializable]
    public class Measurement
    {
        [JsonProperty("id")]
        public int id;

        [JsonProperty("name")]
        public List<Dictionary<string, string>> name;
    }
}
