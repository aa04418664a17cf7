using CommonAI.ZoneClient;

/// <summary>
/// A building of the zone (towers, bases): it stands where it was placed, with its HP bar.
/// </summary>
public class TianyuAIBuilding : TianyuAIUnit
{
    public TianyuAIBuilding(TianyuBattle battleScene, ZoneUnit unit)
        : base(battleScene, unit)
    {
        isSyncDirection = false;
    }

    protected override void OnLoadModelFinish(bool success, AssetObjectExt aoe)
    {
        base.OnLoadModelFinish(success, aoe);
        if (success)
        {
            AddInfoBar();
            AddNumberBar();
        }
    }
}
