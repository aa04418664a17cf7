using System.Collections.Generic;

/// <summary>
/// What the player does in an offline gate, against which its star targets (StarTarget) are
/// judged: the time passed, the lowest HP in percent, how often the player was hurt, the best
/// combo and the kills of each monster template. Init starts a new gate.
/// </summary>
public class BattleClientTarget
{
    private static BattleClientTarget mInstance;

    public static BattleClientTarget Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new BattleClientTarget();
            }
            return mInstance;
        }
    }

    private readonly Dictionary<int, int> mKills = new Dictionary<int, int>();
    private int mLastHP = -1;

    public int PassTimeSEC { get; private set; }
    public int LowestHPPercent { get; private set; }
    public int HurtCount { get; private set; }
    public int MaxCombo { get; private set; }

    private BattleClientTarget()
    {
        Init();
    }

    public void Init()
    {
        mKills.Clear();
        mLastHP = -1;
        PassTimeSEC = 0;
        LowestHPPercent = 100;
        HurtCount = 0;
        MaxCombo = 0;
    }

    public int KillCount(int templateId)
    {
        int count;
        return mKills.TryGetValue(templateId, out count) ? count : 0;
    }

    public void DoKill(int templateId)
    {
        mKills[templateId] = KillCount(templateId) + 1;
    }

    public void DoTime(int passTimeSEC)
    {
        PassTimeSEC = passTimeSEC;
    }

    public void DoHP(int hp, int maxHP)
    {
        if (mLastHP >= 0 && hp < mLastHP)
        {
            HurtCount++;
        }
        mLastHP = hp;
        if (maxHP > 0 && hp * 100 / maxHP < LowestHPPercent)
        {
            LowestHPPercent = hp * 100 / maxHP;
        }
    }

    public void DoComb(int combo, int maxCombo)
    {
        if (combo > MaxCombo || maxCombo > MaxCombo)
        {
            MaxCombo = combo > maxCombo ? combo : maxCombo;
        }
    }
}
