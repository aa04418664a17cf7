using CommonAI.Zone;

/// <summary>
/// A unit the actor can walk to and talk with: a zone NPC (TianyuAINPC) or a unit the game
/// places itself (CGUnit).
/// </summary>
public interface IUnit
{
    UnitInfo Info { get; }
    uint ObjectID { get; }
    float X { get; }
    float Y { get; }
    /// <summary>Whether the battle was told that the actor is near.</summary>
    bool NoticeNear { get; set; }
    void ShowSelectCircle(bool isShow);
}
