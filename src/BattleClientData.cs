using pomelo.area;

/// <summary>
/// What the battle BattleRun loads next is: the battle client type, from the scene type the player
/// is sent to, and for a dungeon the server let the player into, its gate type and the reward its
/// offline battle drops from the monsters.
/// </summary>
public class BattleClientData
{
    private static BattleClientData mInstance;

    public static BattleClientData Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new BattleClientData();
            }
            return mInstance;
        }
    }

    public BattleClientType BattleType { get; private set; }

    /// <summary>The gate type of the dungeon entered (0 when none was).</summary>
    public GateType LocalGateType { get; private set; }

    /// <summary>What winning the dungeon gives (null once the offline battle has taken it).</summary>
    public BattleClientLocalDrop.Reward rewardData { get; private set; }

    /// <summary>Keeps the gate type and reward of the dungeon the server answered for.</summary>
    public void InitData(SingleDungeonEnterResponse response)
    {
        LocalGateType = (GateType)response.s2c_gate_type;
        rewardData = new BattleClientLocalDrop.Reward();
        rewardData.Gold = response.s2c_gold;
        rewardData.AP = response.s2c_ap;
        if (response.s2c_items != null)
        {
            rewardData.goodsList.AddRange(response.s2c_items);
        }
    }

    /// <summary>Sets the battle type from the scene type of the player's data.</summary>
    public void InitBattleType()
    {
        BattleType = GetBattleType(DataMgr.Instance.UserData.mSceneType);
    }

    private BattleClientType GetBattleType(PublicConst.SceneType sceneType)
    {
        switch (sceneType)
        {
            case PublicConst.SceneType.MainCity:
            case PublicConst.SceneType.MARRY_SPACE:
            case PublicConst.SceneType.YeWaiPk:
            case PublicConst.SceneType.ARENA_ROOM:
                return BattleClientType.MainCity;
            case PublicConst.SceneType.GUILD_MANOR:
                return BattleClientType.GUILD_MANOR;
            case PublicConst.SceneType.FOUR_People_Scene:
                return BattleClientType.Local_4P;
            case PublicConst.SceneType.Dungeon:
                return LocalGateType == GateType.PuTong_Boss ? BattleClientType.Local_Boss : BattleClientType.Local;
            case PublicConst.SceneType.Normal:
            case PublicConst.SceneType.Story:
            case PublicConst.SceneType.TRYING:
            case PublicConst.SceneType.HeroShiLian:
            case PublicConst.SceneType.HeroShiLian_New:
                return BattleClientType.Local;
            case PublicConst.SceneType.Dungeon_Team:
                return BattleClientType.Net_Team;
            case PublicConst.SceneType.PVP:
            case PublicConst.SceneType.LADDER:
            case PublicConst.SceneType.LEAGON_MATCH:
            case PublicConst.SceneType.ARENA_BATTLE:
                return BattleClientType.NET_PVP;
            case PublicConst.SceneType.MoKu:
                return BattleClientType.Net_Moku;
            case PublicConst.SceneType.ShiJian:
            case PublicConst.SceneType.ShiJian_New:
                return BattleClientType.Net_Event;
            case PublicConst.SceneType.JiangShi:
                return BattleClientType.Net_JiangShi;
            case PublicConst.SceneType.ShiJian_Local:
            case PublicConst.SceneType.ShiJian_Local_WeiMian:
                return BattleClientType.Local_Event;
            case PublicConst.SceneType.Moba_Local:
                return BattleClientType.Local_Moba;
            case PublicConst.SceneType.Moba_Net:
                return BattleClientType.NET_MOBA;
            case PublicConst.SceneType.Fam_Local:
            case PublicConst.SceneType.Fam_Local_Pvp:
                return BattleClientType.Local_Fam;
            case PublicConst.SceneType.CaiHong:
                return BattleClientType.NET_CaiHong;
            case PublicConst.SceneType.MiJIng:
                return BattleClientType.Net_MiJing;
            case PublicConst.SceneType.LocalTeam:
                return BattleClientType.Local_Team;
            case PublicConst.SceneType.CrazyAnswer:
                return BattleClientType.CAICAICAI;
            case PublicConst.SceneType.CrazyAnswer_Local:
                return BattleClientType.CAICAICAI_LOCAL;
            case PublicConst.SceneType.GUILD_Anquan:
                return BattleClientType.Net_GongHui_AnQuan;
            case PublicConst.SceneType.GUILD_PVP:
            case PublicConst.SceneType.GUILD_POINTS:
            case PublicConst.SceneType.GUILD_FLAG:
                return BattleClientType.Net_GongHui_ZhanDou;
            case PublicConst.SceneType.NET_PVP_96:
                return BattleClientType.NET_PVP_96;
            case PublicConst.SceneType.NET_PVP_97:
                return BattleClientType.NET_PVP_97;
            case PublicConst.SceneType.YeWaiShiJianPK:
                return BattleClientType.NET_YEWAI_PK;
            case PublicConst.SceneType.LEAGON_MATCH_WAIT:
                return BattleClientType.LEAGUE_MATCH_WAIT;
            case PublicConst.SceneType.ARENA_HALL:
                return BattleClientType.ARENA_HALL;
            case PublicConst.SceneType.Local_Replay:
                return BattleClientType.Local_Replay;
            case PublicConst.SceneType.Local_TeamReplay:
                return BattleClientType.Local_TeamReplay;
            default:
                return BattleClientType.Net;
        }
    }

    /// <summary>The offline battle has taken the reward over; it is not given twice.</summary>
    public void DisposeDropData()
    {
        rewardData = null;
    }

    /// <summary>Forgets the battle (leaving the game).</summary>
    public void ClearData()
    {
        BattleType = BattleClientType.MainCity;
        LocalGateType = 0;
        rewardData = null;
    }
}
