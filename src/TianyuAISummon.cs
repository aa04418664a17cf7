/*
 * Loads a summoned unit's look from the avatar parts in its synced visible data. The body model is
 * queued first and the head part is attached to its own render unit. Other equipment parts load
 * one at a time, and each finished attach starts the next. Without avatar data, the base unit
 * loading is used. mEquipLoads and mEquipLoadIndex carry this chain and are reset at the start of
 * Load.
 */
using UnityEngine;
using System.Collections.Generic;

using CommonAI;
using CommonAI.Zone;
using CommonAI.ZoneClient;
using TianyuCommon.Plugins;
using CommonAIClient;
using CommonAIClient.Unity;
using CommonAIClient.Unity.Battle;
using CommonAIClient.Unity.Utils;
using System.IO;

public class TianyuAISummon : TianyuAIUnit
{
    /// <summary>
    /// Parts still to be attached after the body. The head entry is removed before the chain
    /// starts.
    /// </summary>
    private List<AttachLoadInfo> mEquipLoads = new List<AttachLoadInfo>();

    /// <summary>
    /// Index of the part now being loaded in mEquipLoads.
    /// </summary>
    private int mEquipLoadIndex = 0;

    public TianyuAISummon(TianyuBattle battleScene, ZoneUnit unit)
        : base(battleScene, unit)
    {
        if ((unit.Info.Properties as TianyuUnitProperties).UMonsterType == TianyuUnitProperties.MonsterType.月下小精灵)
        {
            AddInfoBar();
        }
    }

    #region 模型加载
    protected override void Load()
    {
        List<TianyuAvatarInfo> infoList = (SyncInfo.VisibleInfo as TianyuCommon.PlayerVisibleData.PlayerVisibleDataB2C).AvatarList;
        if ((infoList != null) && (infoList.Count > 0))
        {
            mEquipLoads.Clear();
            mEquipLoadIndex = 0;
            string bodyFile = string.Empty;
            string bodyColor = string.Empty;

            // 初始化avatar
            InitAvatarList(infoList);

            // 设置头像素材
            AvatarHelp.InitParts(infoList, ref bodyFile, ref bodyColor, ref mEquipLoads);

            // 头像必须在身体后面初始化，替换颜色时依赖其平行的身体的SkinnedMeshRenderer
            if (!string.IsNullOrEmpty(bodyFile))
            {
                LoadTask lt = AddQueueLoad(false);
                lt.AddLoad(bodyFile, Path.GetFileNameWithoutExtension(bodyFile), (_b, _aoe) =>
                {
                    this.OnModelLoaded(_b, _aoe);
                });

                // 设置默认颜色
                RUnit.SetMatColor(bodyColor);

                // 取出头像
                AttachLoadInfo uHeadEquipInfo = null;
                AvatarHelp.PopHeadAvatar(mEquipLoads, out uHeadEquipInfo);
                if (uHeadEquipInfo != null)
                {
                    RenderUnit displayCell = RUnit.AttachPart(uHeadEquipInfo.dummy, uHeadEquipInfo.dummy) as RenderUnit;
                    lt.AddLoad(uHeadEquipInfo.fileName, Path.GetFileNameWithoutExtension(uHeadEquipInfo.fileName), (_b, _aoe) =>
                    {
                        // The head render unit may be disposed before its asset arrives; the asset
                        // is then unloaded.
                        if (displayCell.IsDisposed)
                        {
                            BattleFactory.Instance.GameObjectAdapter.Unload(ref _aoe);
                            return;
                        }
                        if (_b)
                        {
                            displayCell.SetModel(_aoe);
                        }
                    });
                    displayCell.SetMatColor(uHeadEquipInfo.fileColor);
                }
            }
        }
        else
        {
            base.Load();
        }
    }

    private void OnModelLoaded(bool succ, AssetObjectExt aoe)
    {
        if (IsDisposed)
        {
            BattleFactory.Instance.GameObjectAdapter.Unload(ref aoe);
            return;
        }
        OnLoadModelFinish(succ, aoe);
    }

    protected override void OnLoadModelFinish(bool success, AssetObjectExt aoe)
    {
        base.OnLoadModelFinish(success, aoe);
        if (success)
        {
            // The equipment chain starts only after the body model has loaded successfully.
            LoadEquip(mEquipLoadIndex);
        }
    }

    private void LoadEquip(int index)
    {
        // Reaching the end stops the chain and empties the list. An empty list stops at once with
        // index 0.
        if (index == mEquipLoads.Count)
        {
            mEquipLoads.Clear();
            return;
        }

        string strFileName = Path.GetFileNameWithoutExtension(mEquipLoads[index].fileName);

        string color = mEquipLoads[index].fileColor;

        RenderUnit displayCell = ReplacePart(mEquipLoads[index].fileName, strFileName, mEquipLoads[index].dummy);
        displayCell.SetMatColor(color);
    }

    protected override void OnLoadAttachFinish(RenderUnit displayCell, bool succ, AssetObjectExt aoe)
    {
        base.OnLoadAttachFinish(displayCell, succ, aoe);
        // The chain moves on after every attach, whether it succeeded or not, so a failed part
        // does not stop the rest.
        LoadEquip(++mEquipLoadIndex);
    }
    #endregion
}
