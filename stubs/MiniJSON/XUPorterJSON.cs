// Stand-in for the XUPorter plug-in's MiniJSON copy (XUPorterJSON.MiniJSON); hands on to System.Text.Json; see README.
using System.Collections;
using System.Text.Json;

namespace XUPorterJSON
{
    public static class MiniJSON
    {
        /// <summary>
        /// Objects come back as Hashtable, arrays as ArrayList; null for null or malformed text.
        /// </summary>
        public static object jsonDecode(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                return SDKMiniJSON.JsonValues.Read(json, () => new Hashtable(), () => new ArrayList());
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
