/*
 * JSON-mapped category record holding a numeric id and a list of name dictionaries.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Default
{
    public class Category
    {
        [JsonProperty("id")]
        public int id;
        [JsonProperty("name")]
        public List<Dictionary<string, string>> name;
    }
}
