/*
 * JSON-mapped conclusion text tied to an experiment by ExperimentId, with localized names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Default
{
    [System.Serializable]
    public class TaskConclusion
    {
        [JsonProperty("Id")] 
        public int id;
        [JsonProperty("ExperimentId")]
        public int experimentId;
        [JsonProperty("name")]
        public List<Dictionary<string, string>> name;
    }
}
