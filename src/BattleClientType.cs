/// <summary>
/// Lists battle and scene modes with implicit int values counting from zero, so MainCity is 0,
/// Local_Replay is 23 and ARENA_HALL is 28. Inserting or reordering members shifts every later
/// value.
/// </summary>
public enum BattleClientType : int
{
    MainCity,
    Local,
    Local_Boss,
    Net,
    Net_Team,
    Net_Moku,
    Net_Event,                      // 即无敌（新手）
    Net_JiangShi,
    Local_Event,
    Local_Moba,                     //local7v7战斗
    Net_GongHui_AnQuan,
    Net_GongHui_ZhanDou,
    Local_Fam,                      //离线
    NET_PVP,
    NET_CaiHong,
    Local_4P,                       //四人离线（新手教程）
    GUILD_MANOR,
    Net_MiJing,                     //1v1crossOver 起超级神
    Local_Team,                     //开场doodad组队模式
    NET_YEWAI_PK,
    NET_MOBA,
    NET_PVP_96,
    NET_PVP_97,
    Local_Replay,

    CAICAICAI,
    CAICAICAI_LOCAL,
    LEAGUE_MATCH_WAIT,
    Local_TeamReplay,
    ARENA_HALL,//竞技场大厅信息展示
}
