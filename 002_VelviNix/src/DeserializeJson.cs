/*
 * Parses JSON into a list of T: text that starts with '[' after trimming is read as an array, and
 * anything else as one object wrapped in a one-item list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace VelviNix
{

    public static class DeserializeJson<T>
    {
        public static List<T> GetList(string json)
        {
            var jsonStrippedTrimmed = json.Trim();
            var list = new List<T>();
            if (jsonStrippedTrimmed.StartsWith("["))
                list = JsonConvert.DeserializeObject<List<T>>(json);
            else
                list.Add(JsonConvert.DeserializeObject<T>(json));
            return list;
        }
    }
}
