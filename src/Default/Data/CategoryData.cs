/*
 * Loads the category list from the main data file: the whole file is read through FileHandler,
 * parsed as a JSON object, and its PhysicsCategory array is deserialized into Categories,
 * replacing the previous list.
 */
using System.Collections.Generic;
using System.IO;
using Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using File = Utilities.FileHandler;

namespace Default.Data
{
    public static class CategoryData
    {
        public static List<Category> Categories { get; private set; } = new List<Category>();

        public static void Init()
        {
            string mainBase;
            File.ReadTextFile(PathData.MainBase, out mainBase);
            
            JObject jObject = JObject.Parse(mainBase);
            var categories = JArray.Parse(jObject["PhysicsCategory"].ToString());
            Categories = JsonConvert.DeserializeObject<List<Category>>(categories.ToString());
        }
    }
}
