using CommonAI.Zone.ZoneEditor;
using TianyuCommon.Plugins;

/// <summary>
/// The battle data every battle shares: the zone templates and scenes, read with the game's
/// plug-in. GameGlobal reads it once at start (on a worker thread); BattleRun waits for it.
/// </summary>
public class TianyuBattleSystem
{
    public static TianyuBattleSystem Instance { get; private set; }

    /// <summary>The templates and scenes (Templates.Templates are the unit, skill and buff templates).</summary>
    public DataRoot Templates { get; private set; }

    private TianyuBattleSystem()
    {
        Templates = new DataRoot(new TianyuTemplateFactory());
    }

    /// <summary>
    /// Reads the battle data and hands it to TianyuBattleManager; with reload false, data read
    /// before is kept.
    /// </summary>
    public static void InitInstance(bool reload)
    {
        if (Instance != null && !reload)
        {
            return;
        }
        TianyuBattleSystem system = new TianyuBattleSystem();
        TianyuBattleManager.DataRoot = system.Templates;
        Instance = system;
    }
}
