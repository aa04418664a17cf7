/// <summary>
/// Starts at 1, so 0 is not a valid gate type.
/// </summary>
public enum GateType
{
    PuTong = 1, //普通关卡
    PuTong_Boss = 2, //普通BOSS
    JingYing = 3, //精英关
    WangZhe = 4, //王者关
    ZuDui = 5, //组队挑战
    WuShuang = 6, //福利关
    LocalEvent = 7,//新手无敌关卡
};

/// <summary>
/// Success is 0, so default(StarTarget) means plain victory.
/// </summary>
public enum StarTarget
{
    Success = 0,                        //胜利（默认target填null）
    Time = 1,                           //限时
    HP = 2,                             //hp低于
    Hurt = 3,                           //受伤次数
    Comb = 4,                           //连击次数
    Kill = 5,                           //杀
    HuSong = 6, //护送（暂时不需要add）
    ShouHu = 7, //守护（暂时不需要add）
};


/// <summary>
/// Attribute为服务器下发判定规则，暂时不使用
/// </summary>
public enum AttributeType
{
    Positon = 0,
    Hp      = 1,
    Mp      = 2,
    DefEnergy = 3,
    Dun     = 4,
}

/// <summary>
/// Atom为服务器下发的位置信息
/// </summary>
public enum AtomType
{
    /// <summary>
    /// These values arrive from the server, so they must keep their numbers.
    /// </summary>
    Positon   = 0,
    Direction = 1,
    Scale     = 2,
}


/// <summary>
/// Buff图片类型
/// </summary>
public enum BuffInfoTypeU
{
    attackUp = 0,
    attackDown = 1,
    defUp = 2,
    defDown = 3,
    levelUp = 4,
    buffText = 5,
}


public enum HintTypeU
{
    ht_Block = 0,
    ht_CriticalAttack = 1,
    ht_DeadlyAttack = 2,
    ht_Dodge = 3,
    ht_Num = 4,
}
