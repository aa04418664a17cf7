// Stand-in for the SDK's MiniJSON copy (SDKMiniJSON.Json); hands on to System.Text.Json; see README.
using System.Collections.Generic;
using System.Text.Json;

namespace SDKMiniJSON
{
    public static class Json
    {
        /// <summary>
        /// Objects come back as Dictionary&lt;string, object&gt;, arrays as List&lt;object&gt;;
        /// null for null or malformed text.
        /// </summary>
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                return JsonValues.Read(json, () => new Dictionary<string, object>(), () => new List<object>());
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public static string Serialize(object obj)
        {
            return JsonValues.Write(obj);
        }
    }
}
