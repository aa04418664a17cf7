using System.Collections.Generic;
using CommonAI.Zone;
using TianyuCommon.Plugins;
using UnityEngine;

/// <summary>
/// How an offline battle drops the dungeon's reward from its monsters: the gold and AP are shared
/// out over the scene's monsters by their kind (an elite counts ELITE_WEIGHT normal monsters, a boss
/// BOSS_WEIGHT), and the goods drop from the strongest kind there is. Story monsters drop nothing.
/// </summary>
public class BattleClientLocalDrop
{
    private const int NORMAL_WEIGHT = 1;
    private const int ELITE_WEIGHT = 3;
    private const int BOSS_WEIGHT = 10;

    /// <summary>A reward: gold (dropped in Heap piles), AP and goods.</summary>
    public class Reward
    {
        public int Gold;
        public int Heap;
        public int AP;
        public List<pomelo.item.ItemDetailInfoNew> goodsList = new List<pomelo.item.ItemDetailInfoNew>();
    }

    /// <summary>What one monster of a kind drops.</summary>
    public class MonsterDropData
    {
        public Reward RewardData = new Reward();
    }

    private readonly Dictionary<TianyuUnitProperties.MonsterType, MonsterDropData> mDrops = new Dictionary<TianyuUnitProperties.MonsterType, MonsterDropData>();

    /// <summary>The dungeon's whole reward.</summary>
    public Reward rewardData { get; set; }

    private static int Weight(TianyuUnitProperties.MonsterType type)
    {
        switch (type)
        {
            case TianyuUnitProperties.MonsterType.Normal:
                return NORMAL_WEIGHT;
            case TianyuUnitProperties.MonsterType.Elite:
                return ELITE_WEIGHT;
            case TianyuUnitProperties.MonsterType.Boss:
                return BOSS_WEIGHT;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Shares the reward out over the monsters of the scene (their template IDs, one per monster):
    /// each monster gets its weight's part of the gold and AP, in as many piles as its weight.
    /// </summary>
    public void CalculProbability(List<int> monsterList)
    {
        mDrops.Clear();
        if (rewardData == null || monsterList == null)
        {
            return;
        }
        Dictionary<TianyuUnitProperties.MonsterType, int> counts = new Dictionary<TianyuUnitProperties.MonsterType, int>();
        int totalWeight = 0;
        foreach (int templateId in monsterList)
        {
            UnitInfo info = TianyuBattleManager.Templates.getUnit(templateId);
            TianyuUnitProperties prop = info != null ? info.Properties as TianyuUnitProperties : null;
            if (prop == null || Weight(prop.UMonsterType) == 0)
            {
                continue;
            }
            int count;
            counts.TryGetValue(prop.UMonsterType, out count);
            counts[prop.UMonsterType] = count + 1;
            totalWeight += Weight(prop.UMonsterType);
        }
        if (totalWeight == 0)
        {
            return;
        }
        TianyuUnitProperties.MonsterType strongest = TianyuUnitProperties.MonsterType.Normal;
        foreach (TianyuUnitProperties.MonsterType type in counts.Keys)
        {
            int weight = Weight(type);
            MonsterDropData data = new MonsterDropData();
            data.RewardData.Gold = rewardData.Gold * weight / totalWeight;
            data.RewardData.AP = rewardData.AP * weight / totalWeight;
            data.RewardData.Heap = Mathf.Min(weight, data.RewardData.Gold);
            mDrops[type] = data;
            if (weight > Weight(strongest))
            {
                strongest = type;
            }
        }
        mDrops[strongest].RewardData.goodsList.AddRange(rewardData.goodsList);
    }

    /// <summary>What a monster of that kind drops, or null when it drops nothing.</summary>
    public MonsterDropData GetDropItem(TianyuUnitProperties.MonsterType type)
    {
        MonsterDropData data;
        return mDrops.TryGetValue(type, out data) ? data : null;
    }

    /// <summary>
    /// Splits total into heap random piles of about the same size (each at most twice the even
    /// share of what is left); each pile has at least 1 while there is enough.
    /// </summary>
    public int[] GetRandomHeap(int total, int heap)
    {
        int[] piles = new int[heap];
        if (heap <= 0)
        {
            return piles;
        }
        int least = total >= heap ? 1 : 0;
        int rest = total - least * heap;
        for (int i = 0; i < heap; i++)
        {
            int share = i == heap - 1 ? rest : Mathf.Min(rest, Random.Range(0, 2 * rest / (heap - i) + 1));
            piles[i] = least + share;
            rest -= share;
        }
        return piles;
    }
}
