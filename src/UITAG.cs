using System.Collections.Generic;

/// <summary>
/// The tags of the game's panels: one stable number per UI name, the same on every run (the Lua
/// side, the server's module ids and the panels all meet on it).
/// </summary>
public static class UITAG
{
    private static readonly Dictionary<string, int> mTags = new Dictionary<string, int>();

    /// <summary>A positive number made from the name (FNV-1a over its characters), never 0.</summary>
    public static int GetTag(string name)
    {
        int tag;
        lock (mTags)
        {
            if (!mTags.TryGetValue(name, out tag))
            {
                uint hash = 2166136261;
                foreach (char c in name)
                {
                    hash = (hash ^ c) * 16777619;
                }
                tag = (int)(hash % 1000000000) + 1;
                mTags.Add(name, tag);
            }
        }
        return tag;
    }
}
