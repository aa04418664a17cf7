/// <summary>
/// Holds the word tables: GameCfg (built into the client) and TxtCfg (from the resource packs).
/// </summary>
public class ConfigMgr
{
    private static ConfigMgr mInstance;

    public static ConfigMgr Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new ConfigMgr();
            }
            return mInstance;
        }
    }

    public GameConfig GameCfg { get; private set; }
    public TextConfig TxtCfg { get; private set; }

    private ConfigMgr()
    {
        GameCfg = new GameConfig();
        TxtCfg = new TextConfig();
    }
}
