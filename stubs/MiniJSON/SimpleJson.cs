// Stand-in for the SimpleJson copy (SimpleJson.SimpleJson, JsonObject); hands on to System.Text.Json; see README.
using System.Collections.Generic;

namespace SimpleJson
{
    public class JsonObject : Dictionary<string, object>
    {
    }

    public static class SimpleJson
    {
        /// <summary>
        /// Objects come back as JsonObject, arrays as List&lt;object&gt;; malformed text throws.
        /// </summary>
        public static object DeserializeObject(string json)
        {
            return SDKMiniJSON.JsonValues.Read(json, () => new JsonObject(), () => new List<object>());
        }
    }
}
