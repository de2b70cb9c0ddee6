/*
 * JSON-mapped variable of an experiment task: the variable string, its Min and Max range and
 * Target as floats, a measurement id, a dropdown value string and localized names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Default
{
    [System.Serializable]
    public class TaskVariable
    {
        [JsonProperty("Id")]
        public int id;
        [JsonProperty("ExperimentId")]
        public int experimentId;
        [JsonProperty("Variable")]
        public string variable;
        [JsonProperty("Min")]
        public float min;
        [JsonProperty("Max")]
        public float max;
        [JsonProperty("Target")]
        public float target;
        [JsonProperty("MeasurementId")]
        public int measurementId;

        [JsonProperty("DropdownValue")]
        public string dropdownValue;

        [JsonProperty("name")]
        public List<Dictionary<string, string>> name;
    }
}
