/*
 * JSON-mapped experiment: id, owning physics category, difficulty from the "level" key, and
 * localized names, of which MainSceneController reads Name[1] by locale code.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Utilities;

namespace Default
{
    public class Experiment
    {
        [JsonProperty("id")] public int Id;
        [JsonProperty("physicsCategoryId")] public int PhysicsCategoryId;
        [JsonProperty("level")] public int DifficultyLevel;
        [JsonProperty("name")]
        public List<Dictionary<string, string>> Name;
    }
}
