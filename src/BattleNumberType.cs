using UnityEngine;

/// <summary>
/// Implicit values: ENEMY_* are 0–5, SELF_* are 6–11, then 12–15; adding a member mid-list shifts
/// all later ones.
/// </summary>
public enum BattleNumberType
{
    ENEMY_NORMAL_DAMAGE,    //敌人，普通伤害
    ENEMY_CRT_DAMAGE,       //敌人，暴击
    ENEMY_PARRY,            //敌人，格挡
    ENEMY_MISS,             //敌人，闪避
    ENEMY_HP,               //敌人，血量变化
    ENEMY_MP,               //敌人，怒气变化

    SELF_NORMAL_DAMAGE,     //主角，普通伤害
    SELF_CRT_DAMAGE,        //主角，暴击
    SELF_PARRY,             //主角，格挡
    SELF_MISS,              //主角，闪避
    SELF_HP,                //主角，血量变化
    SELF_MP,                //主角，怒气变化

    DEFENERGY,              //破防状态
    SHIELDDMG,              //护盾伤害
    PET_DAMAGE,             //宠物的伤害
    PET_CRT_DAMAGE,         //宠物的暴击
}
