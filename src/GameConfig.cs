using System.Collections.Generic;

/// <summary>
/// The word tables built into the client (the Lng text assets GameGlobal hands over), one per
/// Type: table i is Lng[i]. They hold the texts shown before the resource packs are up.
/// </summary>
public class GameConfig
{
    /// <summary>The tables, in the order of GameGlobal's Lng list.</summary>
    public enum Type
    {
        LocalText = 0,
        ShitNotice = 1,
    }

    /// <summary>Set once GameGlobal has handed over all its word tables.</summary>
    public static bool IsInitWord;

    private readonly Dictionary<int, Dictionary<string, string>> mWords = new Dictionary<int, Dictionary<string, string>>();

    public void InitWord(int index, string text)
    {
        mWords[index] = ParseWords(text);
    }

    /// <summary>The text under key, or an empty text (logged) when the table lacks it.</summary>
    public string GetTextByKey(Type type, string key)
    {
        Dictionary<string, string> words;
        string text;
        if (mWords.TryGetValue((int)type, out words) && words.TryGetValue(key, out text))
        {
            return text;
        }
        UnityEngine.Debug.LogWarning("GameConfig: no text " + type + "/" + key);
        return string.Empty;
    }

    /// <summary>
    /// Reads "KEY=value" lines; blank lines and lines starting with '#' are skipped, and "\n" in
    /// a value is a line break.
    /// </summary>
    public static Dictionary<string, string> ParseWords(string text)
    {
        Dictionary<string, string> words = new Dictionary<string, string>();
        if (string.IsNullOrEmpty(text))
        {
            return words;
        }
        foreach (string raw in text.Split('\n'))
        {
            string line = raw.TrimEnd('\r');
            int split = line.IndexOf('=');
            if (line.TrimStart().StartsWith("#") || split <= 0)
            {
                continue;
            }
            words[line.Substring(0, split).Trim()] = line.Substring(split + 1).Replace("\\n", "\n");
        }
        return words;
    }
}
