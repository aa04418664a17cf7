/*
 * Defines the unit categories and the two opposing forces; zero means no value in each.
 */
using UnityEngine;



public enum UnitType
{
    Unit_Null       = 0,
    Unit_Actor      = 1,
    Unit_Teammate   = 2,
    Unit_Soldier    = 3,
    Unit_Enemy      = 4,
    Unit_Mob        = 5,
    Unit_Elite      = 6,
    /// <summary>
    /// Unit_End is 7, between Elite and Boss, so it is not the highest value.
    /// </summary>
    Unit_End        = 7,
    Unit_Boss       = 8,
    Unit_NPC        = 9,
}

public enum UnitForce
{
    Unit_Null = 0,
    Unit_Red = 1,
    Unit_Blue = 2,
}
