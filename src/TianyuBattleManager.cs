using CommonAI.Zone;
using CommonAI.Zone.ZoneEditor;

/// <summary>Where the battles find the battle data TianyuBattleSystem has read.</summary>
public static class TianyuBattleManager
{
    /// <summary>The templates and scenes the battles are built on.</summary>
    public static DataRoot DataRoot { get; internal set; }

    /// <summary>The unit, skill, buff and item templates.</summary>
    public static TemplateManager Templates
    {
        get { return DataRoot != null ? DataRoot.Templates : null; }
    }
}
