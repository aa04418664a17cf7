/*
 * Reads the settings file from StreamingAssets once, on the first use of Instance, and parses it
 * with GameConfig.ParseWords into a key-to-value table. GetConfigVaule then looks keys up in that
 * table and trims the values it finds. A missing file is logged and leaves the table empty, so
 * every lookup returns null with a warning.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The build's settings shipped in StreamingAssets (config.txt, "key=value" lines as GameConfig
/// reads them): service addresses, identity, versions and how the build runs.
/// </summary>
public class StreamingGameConfig
{
    public const string FileName = "config.txt";

    public const string key_address = "address";
    public const string key_address_cs = "address_cs";
    public const string key_cdn_address = "cdn_address";
    public const string key_cdn_address_cs = "cdn_address_cs";
    public const string key_yuyin_address = "yuyin_address";
    public const string key_appid = "appid";
    public const string key_channel = "channel";
    public const string key_platform = "platform";
    public const string key_yhtVersion = "yhtVersion";
    public const string key_showVersion = "showVersion";

    private static StreamingGameConfig mInstance;

    public static StreamingGameConfig Instance
    {
        get
        {
            // The file is read only here, on first access, and later calls reuse the same parsed
            // values.
            if (mInstance == null)
            {
                mInstance = new StreamingGameConfig();
            }
            return mInstance;
        }
    }

    private readonly Dictionary<string, string> mValues;

    private StreamingGameConfig()
    {
        string path = Application.streamingAssetsPath + "/" + FileName;
        if (File.Exists(path))
        {
            mValues = GameConfig.ParseWords(File.ReadAllText(path));
        }
        else
        {
            Debug.LogError("StreamingGameConfig: " + path + " is missing");
            mValues = new Dictionary<string, string>();
        }
    }

    /// <summary>The value under key, or null (logged) when the settings lack it.</summary>
    public string GetConfigVaule(string key)
    {
        string value;
        if (mValues.TryGetValue(key, out value))
        {
            // Surrounding spaces of the stored value are dropped, so a stored " host " comes back
            // as "host".
            return value.Trim();
        }
        Debug.LogWarning("StreamingGameConfig: no setting " + key);
        // A missing key gives null, so callers must check the result before using it.
        return null;
    }
}
