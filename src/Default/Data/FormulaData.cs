/*
 * Loads the TaskFormula, TaskConclusion and TaskVariable arrays from the main data file, with each
 * array holding every entry found under its key.
 */
using Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using Networking;
using UnityEngine;
using Utilities;

namespace Default.Data
{
    public class FormulaData
    {
        public TaskFormula[] TaskFormula { get; private set; }
        public TaskConclusion[] TaskConclusion { get; private set; }
        public TaskVariable[] TaskVariable { get; private set; }

        public void Constructor(int physicsCategoryId, int experimentId)
        {
            TaskFormula = GetData<TaskFormula>("TaskFormula");
            TaskConclusion = GetData<TaskConclusion>("TaskConclusion");
            TaskVariable = GetData<TaskVariable>("TaskVariable");
        }

        /// <summary>
        /// The whole file is read and parsed on each call, so Constructor reads it three times. A
        /// missing key makes jResult[arrayName] null, and the ToString call on it then throws.
        /// </summary>
        private T[] GetData<T>(string arrayName) where T : class
        {
            FileHandler.ReadTextFile(PathData.MainBase, out string text);
            JObject jResult = JObject.Parse(text);
            return JsonConvert.DeserializeObject<List<T>>
                (JArray.Parse(jResult[arrayName].ToString()).ToString()).ToArray();
        }


    }
}
