/*
 * Loads the experiment list by reading the same main data file, parsing it as a JSON object and
 * deserializing its Experiment array into Experiments. An absent key makes the ToString call
 * throw.
 */
using System.Collections.Generic;
using System.IO;
using File = Utilities.FileHandler;
using Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Default.Data
{
    public static class ExperimentData
    {
        public static List<Experiment> Experiments { get; private set; } = new List<Experiment>();

        public static void Init()
        {
            string mainBase;
            File.ReadTextFile(PathData.MainBase, out mainBase);
            
            JObject jObject = JObject.Parse(mainBase);
            var experiments = JArray.Parse(jObject["Experiment"].ToString());
            Experiments = JsonConvert.DeserializeObject<List<Experiment>>(experiments.ToString());
        }
    }
}
