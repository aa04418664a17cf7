// Stand-in for the SDK's device data holder (device.data.DeviceData); see README.
using System.Collections.Generic;

namespace device.data
{
    /// <summary>
    /// The device values the SDK reports at start-up (a JSON object) plus those the game sets,
    /// sent to the login server as they are.
    /// </summary>
    public class DeviceData
    {
        private static readonly DeviceData sInstance = new DeviceData();

        public static DeviceData Instance
        {
            get { return sInstance; }
        }

        public Dictionary<string, object> device = new Dictionary<string, object>();

        /// <summary>
        /// Takes the keys of the SDK's device JSON; text that is not a JSON object adds nothing.
        /// </summary>
        public void Parsing(string json)
        {
            Dictionary<string, object> values = SDKMiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            if (values != null)
            {
                foreach (KeyValuePair<string, object> pair in values)
                {
                    device[pair.Key] = pair.Value;
                }
            }
        }

        /// <summary>
        /// The value as text, or an empty string when the key is not known.
        /// </summary>
        public string GetInfo(string key)
        {
            object value;
            return device.TryGetValue(key, out value) && value != null ? value.ToString() : string.Empty;
        }

        public void SetInfo(string key, string value)
        {
            device[key] = value;
        }
    }
}
