/// <summary>
/// Maps NPC function ids to their behaviour, grouped by range: services below 2000, common malls
/// 3201 to 3207, battle and chest triggers in the 50000s, offline battles in the 60000s, and 70000
/// for quick gathering battles.
/// </summary>
public enum NpcFunction
{
    Auction = 800,              // 拍卖所,

    Reward = 1400,             // 赏金公会

    Blacksmith = 1500,          // 铁匠铺

    GameUICommonMall1 = 3201,
    GameUICommonMall2 = 3202,
    GameUICommonMall3 = 3203,
    GameUICommonMall4 = 3204,
    GameUICommonMall5 = 3205,
    GameUICommonMall6 = 3206,
    GameUICommonMall7 = 3207,

    Battle_NoUI = 50001,        //带战斗的怪物，战斗直接返回
    Chest_NoUI = 50002,         //宝箱触发，直接返回

    Battle_Quick = 50003,      //战斗类型并且快速战斗

    Battle_ShowUI = 50010,      //带战斗的怪物（战斗中有UI）
    Chest_ShowUI = 50020,       //宝箱触发（触发时有UI）

    BattleLocal_NoUI    = 60001,//触发无UI离线战斗
    BattleLocal_ShowUI  = 60002,//触发有UI离线战斗
    BattleLocal_Quick   = 60003,//触发快速离线战斗
    BattleLocal_Wait    = 60004,//保留功能，进入快速离线战斗

    CaiJi_Quick         = 70000,    //采集快速战斗
}
