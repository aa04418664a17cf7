/// <summary>The offline 7 v 7 (moba) battle.</summary>
public class BattleClientLocal_Moba : BattleClientLocal
{
    public BattleClientLocal_Moba(TianyuBattleLocalPlay localPlay)
        : base(localPlay)
    {
    }
}
