// Shared part of the MiniJSON stand-ins (SDKMiniJSON, XUPorterJSON, SimpleJson): hands on to System.Text.Json; see README.
using System;
using System.Collections;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SDKMiniJSON
{
    /// <summary>
    /// JSON text to plain values: objects and arrays become the containers each copy makes,
    /// whole numbers long, other numbers double, then string, bool and null.
    /// </summary>
    internal static class JsonValues
    {
        private static readonly JsonSerializerOptions sWriteOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static object Read(string json, Func<IDictionary> newObject, Func<IList> newArray)
        {
            // Null or malformed text throws; MiniJSON's Deserialize gives null for null.
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                return ToValue(document.RootElement, newObject, newArray);
            }
        }

        public static string Write(object value)
        {
            return JsonSerializer.Serialize(value, sWriteOptions);
        }

        private static object ToValue(JsonElement element, Func<IDictionary> newObject, Func<IList> newArray)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    IDictionary map = newObject();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        map[property.Name] = ToValue(property.Value, newObject, newArray);
                    }
                    return map;
                case JsonValueKind.Array:
                    IList list = newArray();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(ToValue(item, newObject, newArray));
                    }
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    long whole;
                    return element.TryGetInt64(out whole) ? whole : (object)element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
