/*
 * Turns the ExperimentTask array in the main data file into a numbered, localized task list for
 * one experiment. Marker lines that point to formulas, tables or images are placed after the tasks
 * they belong to.
 */
using Data;
using Localization;
using Networking;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utilities;

namespace Default.Data
{
    public class ExperimentTaskData
    {
        public static List<ExperimentTask> ExperimentTasks { get; private set; } = new List<ExperimentTask>();
        public List<string> Task { get; set; } = new List<string>();

        /// <summary>
        /// Lines are appended to Task, so calling this twice on one instance duplicates them.
        /// </summary>
        public void Constructor(int experimentId)
        {
            FileHandler.ReadTextFile(PathData.MainBase, out string text);
            JObject jResult = JObject.Parse(text);
            // The static list is overwritten on every call, so all instances share the most
            // recently parsed data.
            ExperimentTasks = JsonConvert.DeserializeObject<List<ExperimentTask>>
                    (JArray.Parse(jResult["ExperimentTask"].ToString()).ToString());
            int counter = 1;
            string prefix = "";
            // The locale code selects both the name translation and the numbering style. For he
            // and ar the dot comes before the number, giving a prefix such as "\n .2"; every other
            // locale gets "\n2. ".
            string nameLocal = LocalizationSettings.SelectedLocale.Identifier.Code;
            foreach (ExperimentTask data in ExperimentTasks.Where(a => a.id == experimentId))
            {
                string name = data.name?[0][nameLocal];
                if(nameLocal == "he" || nameLocal == "ar")
                    prefix = "\n ." + counter;
                else
                prefix = "\n" + counter + ". ";
                // Entries without a name are skipped and do not advance the counter. When several
                // ids are set, formula takes precedence over table, and table over image. For
                // example, a plain task followed by one with formulaId 7 gives "\n1. …", "\n2. …"
                // and then "f7".
                if (data.formulaId == null && data.tableId == null && data.imageId == null && data.name != null)
                {
                    Task.Add(prefix + name);
                    counter++;
                }
                else if (data.formulaId != null && data.name != null)
                {
                    Task.Add(prefix + name);
                    counter++;
                    Task.Add("f" + data.formulaId);
                }
                else if (data.tableId != null && data.name != null)
                {
                    Task.Add(prefix + name);
                    counter++;
                    Task.Add("t" + data.tableId);
                }
                else if (data.imageId != null && data.name != null)
                {
                    Task.Add(prefix + name);
                    counter++;
                    Task.Add("i" + data.imageId);
                }
            }
        }
    }
}
