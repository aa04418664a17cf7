using System.Collections.Generic;
using CommonLang.IO;

/// <summary>
/// The word tables that come with the resource packs, one file per Type
/// ("mpq://config/&lt;Type&gt;.txt", the GameConfig line format), read on first use.
/// </summary>
public class TextConfig
{
    public enum Type
    {
        LOGIN,
        PUBLICCFG,
    }

    private readonly Dictionary<Type, Dictionary<string, string>> mWords = new Dictionary<Type, Dictionary<string, string>>();

    /// <summary>The text under key, or an empty text (logged) when the table lacks it.</summary>
    public string GetTextByKey(Type type, string key)
    {
        Dictionary<string, string> words;
        if (!mWords.TryGetValue(type, out words))
        {
            string text = Resource.LoadAllText("mpq://config/" + type + ".txt");
            if (text == null)
            {
                UnityEngine.Debug.LogWarning("TextConfig: no table " + type);
            }
            words = GameConfig.ParseWords(text);
            mWords[type] = words;
        }
        string value;
        if (words.TryGetValue(key, out value))
        {
            return value;
        }
        UnityEngine.Debug.LogWarning("TextConfig: no text " + type + "/" + key);
        return string.Empty;
    }
}
