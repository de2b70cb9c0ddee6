/*
 * JSON-mapped board record: a numeric id and a list of name dictionaries, which RoomSceneStart
 * reads by locale code.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Default
{
    [System.Serializable]
    public class Board
    {
        [JsonProperty("id")]
        public int id;
        [JsonProperty("name")]
        public List<Dictionary<string, string>> name;
    }
}
