using System.Collections.Generic;

/// <summary>
/// The game's shared constants and the identity of this build (app id, channel, versions), which
/// InitData reads once the platform kit is up. The enum values are also Lua's (Lua_PublicConst.cs).
/// </summary>
public static class PublicConst
{
    public enum SceneType
    {
        Normal = 1,
        MainCity = 2,
        Story = 3,
        Dungeon = 4,
        LADDER = 5,
        Dungeon_Team = 6,
        PVP = 7,
        MoKu = 8,
        ShiJian = 9,
        JiangShi = 10,
        ShiJian_Local = 11,
        ShiJian_Local_WeiMian = 12,
        Moba_Local = 13,
        Fam_Local = 14,
        CaiHong = 15,
        MiJIng = 16,
        LocalTeam = 17,
        TRYING = 21,
        Fam_Local_Pvp = 22,
        HeroShiLian = 23,
        CrazyAnswer = 24,
        CrazyAnswer_Local = 25,
        HeroShiLian_New = 32,
        MARRY_SPACE = 78,
        FOUR_People_Scene = 79,
        GUILD_MANOR = 80,
        GUILD_Anquan = 81,
        GUILD_PVP = 82,
        GUILD_POINTS = 83,
        GUILD_FLAG = 84,
        NET_PVP_96 = 96,
        NET_PVP_97 = 97,
        YeWaiShiJianPK = 98,
        YeWaiPk = 99,
        ShiJian_New = 100,
        LEAGON_MATCH = 200,
        LEAGON_MATCH_WAIT = 250,
        ARENA_HALL = 260,
        ARENA_ROOM = 270,
        ARENA_BATTLE = 280,
        Moba_Net = 300,
        Local_Replay = 400,
        Local_TeamReplay = 401,
    }

    /// <summary>Unity layer indices (0 to 31).</summary>
    public enum LayerSetting
    {
        Default = 0,
        TransParentFX = 1,
        IgnoreRaycast = 2,
        Water = 4,
        UI = 5,
        Player = 8,
        ShowPlayer = 9,
        ColliderObject = 10,
        HideLayer = 11,
        IconGenerator = 12,
        SelectableUnit = 13,
        STAGE_NAV = 14,
    }

    public enum FingerLayer
    {
        UIRaycast = 1,
        MFUI = 10,
        Rocker = 30,
        SKillBTN = 35,
        RockerSkill = 36,
        SkillTouch = 40,
        BattleScene = 100,
        PowerSaving = 110,
    }

    /// <summary>The kind of scene event the actor is busy with.</summary>
    public enum EventActiveType
    {
        None,
        Fish,
        Dig,
    }

    public static int Appid;
    public static int Channel;
    public static int OSType;
    /// <summary>The version the account service checks logins and server lists against.</summary>
    public static int LogicVersion;
    /// <summary>The version shown to the player.</summary>
    public static string ClientVersion = string.Empty;

    /// <summary>A hero trial step waiting to be shown by the next battle overlay; -1 for none.</summary>
    public static int ShiLianCurStep = -1;
    public static int ShiLianMaxStep = -1;

    /// <summary>Substrings of the texture keys that stay loaded when the UI textures are released.</summary>
    public static List<string> iosReleaseList = new List<string>();

    /// <summary>UIs asked for before the main menu existed; checkCacheData opens them.</summary>
    public static List<CacheData> CacheDatas = new List<CacheData>();

    /// <summary>Reads the build's identity through the platform kit (the settings file on a test build).</summary>
    public static void InitData()
    {
        Appid = SdkController.Instance.GetAppID();
        Channel = SdkController.Instance.GetChannleID();
        OSType = SdkController.Instance.GetOSType();
        LogicVersion = SdkController.Instance.GetYhtVersion();
        ClientVersion = StreamingGameConfig.Instance.GetConfigVaule(StreamingGameConfig.key_showVersion);
    }

    /// <summary>Opens the UIs that were asked for while there was no main menu, once each.</summary>
    public static void checkCacheData()
    {
        CacheData[] cached = CacheDatas.ToArray();
        CacheDatas.Clear();
        foreach (CacheData data in cached)
        {
            luaFunction.Instance.doLuaFunction("OpenUI", data.tag);
        }
    }

    /// <summary>The HUD atlases every scene shows are kept when textures are released.</summary>
    public static void initIosReleaseList()
    {
        iosReleaseList.Clear();
        iosReleaseList.Add("zhujiemian");
        iosReleaseList.Add("shuzi_fox");
        iosReleaseList.Add("atlas_game_fox");
    }

    /// <summary>Seconds as "mm:ss", or "hh:mm:ss" from an hour up; e.g. 125 gives "02:05".</summary>
    public static string formatBuffTime(int seconds)
    {
        if (seconds < 0)
        {
            seconds = 0;
        }
        int hours = seconds / 3600;
        int minutes = seconds / 60 % 60;
        if (hours > 0)
        {
            return hours.ToString("d2") + ":" + minutes.ToString("d2") + ":" + (seconds % 60).ToString("d2");
        }
        return minutes.ToString("d2") + ":" + (seconds % 60).ToString("d2");
    }
}
