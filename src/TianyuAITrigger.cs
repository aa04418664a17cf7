/*
 * A unit view that registers itself with the story manager as a story object once its model loads
 * successfully.
 */
using UnityEngine;

using CommonAI;
using CommonAI.Zone;
using CommonAI.ZoneClient;
using TianyuCommon.Plugins;
using CommonAIClient;
using CommonAIClient.Unity;
using CommonAIClient.Unity.Battle;
using CommonAIClient.Unity.Utils;

public class TianyuAITrigger : TianyuAIUnit
{
    public TianyuAITrigger(TianyuBattle battleScene, ZoneUnit unit)
        : base(battleScene, unit)
    {
    }

    protected override void OnLoadModelFinish(bool success, AssetObjectExt aoe)
    {
        base.OnLoadModelFinish(success, aoe);
        if (success)
        {
            BattleStoryManager.GetInstance().AddStroyObjectCallBack(this);
        }
    }
}
