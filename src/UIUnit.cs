/*
 * Shows a character model for UI screens through a RenderUnit. LoadAvatar merges the new avatar
 * parts into the stored list, replaces the RenderUnit, loads the base model asynchronously and
 * then loads equipment parts one at a time. Each part load leads through OnLoadAttachFinish back
 * to LoadEquip with the next index until all are done. At the end it plays n_idle looped and calls
 * the stored callback once with the model root. Buff effects are attached as parts named by their
 * buff id and are removed by that name.
 */
using CommonAI.Zone;
using CommonAIClient.Unity.Battle;
using CommonAIClient.Unity.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using TianyuCommon.Plugins;
using UnityEngine;

/// <summary>
/// UI模型显示对象
/// </summary>
public class UIUnit
{

    private bool mDisposed;
    private string mUuid;
    private Action<GameObject, object> mCallback;
    private RenderUnit mRUnit;
    /// <summary>
    /// Kept across calls so AvatarHelp.InitPartList can merge each new avatar list into the parts
    /// already shown.
    /// </summary>
    private List<TianyuAvatarInfo> mAvatarList = new List<TianyuAvatarInfo>();
    private List<AttachLoadInfo> mEquipLoads = new List<AttachLoadInfo>();
    /// <summary>
    /// Index of the equipment part being loaded; it is reset to 0 by each LoadAvatar call and
    /// advanced after each part load finishes.
    /// </summary>
    private int mEquipLoadIndex;

    public UIUnit(string id)
    {
        mUuid = id;
        mRUnit = BattleFactory.Instance.CreateDisplayCell(null, "DisplayCell") as RenderUnit;
    }

    public bool IsDisposed
    {
        get
        {
            return this.mDisposed;
        }
    }

    public RenderUnit RUnit
    {
        get
        {
            return mRUnit;
        }
    }

    public void Dispose()
    {
        // A second call does nothing, and later PlayAnim or IsAnimPlaying calls only log an error.
        if (!this.mDisposed)
        {
            mDisposed = true;

            mAvatarList.Clear();
            mRUnit.Dispose();
            mRUnit = null;
        }
    }

    /// <summary>
    /// 加载模型
    /// </summary>
    /// <param name="avatar"></param>
    /// <param name="back"></param>
    public void LoadAvatar(List<TianyuAvatarInfo> avatar, Action<GameObject, object> back)
    {
        // An empty or null list skips reloading and reports the current model root at once.
        if (avatar == null || avatar.Count == 0)
        {
            if (back != null)
            {
                back(mRUnit.ObjectRoot, this);
            }
            return;
        }

        this.mRUnit.Dispose();
        this.mRUnit = null;
        this.mEquipLoads.Clear();
        this.mEquipLoadIndex = 0;

        // A callback still waiting from an earlier load is called with nulls so its caller knows
        // that load was replaced.
        if (mCallback != null)
        {
            mCallback(null, null);
        }

        mCallback = back;
        List<TianyuAvatarInfo> newAvatarList = avatar;
        AvatarHelp.InitPartList(ref mAvatarList, ref newAvatarList);

        string fileName = string.Empty;
        string fileColor = string.Empty;
        AvatarHelp.InitParts(mAvatarList, ref fileName, ref fileColor, ref this.mEquipLoads);

        // The new unit is held in a local so the load callback checks this unit's disposal, not
        // whatever mRUnit holds later.
        var unit = BattleFactory.Instance.CreateDisplayCell(null, "DisplayCell") as RenderUnit;
        this.mRUnit = unit;
        BattleFactory.Instance.GameObjectAdapter.Load(fileName, Path.GetFileNameWithoutExtension(fileName),
            delegate (bool succ, AssetObjectExt aoe)
            {
                // If this unit was disposed before the asset arrived, the asset is unloaded
                // instead of attached.
                if (unit.IsDisposed)
                {
                    BattleFactory.Instance.GameObjectAdapter.Unload(ref aoe);
                    return;
                }


                // A failed base-model load still goes on to load the equipment.
                if (succ)
                {
                    unit.SetModel(aoe);
                    unit.SetMatColor(fileColor);
                }

                // 初始化所有配饰
                this.LoadEquip(this.mEquipLoadIndex);
            }, true, true);

    }

    /// <summary>
    /// 载入装备
    /// </summary>
    private void LoadEquip(int index)
    {
        // Reaching the end of the list finishes the load; with no pending callback, the idle
        // animation is not started here.
        if (index >= this.mEquipLoads.Count)
        {
            if (mCallback != null)
            {
                this.PlayAnim("n_idle", WrapMode.Loop);
             
                mCallback(mRUnit.ObjectRoot, this);
                // Cleared so the callback fires only once per LoadAvatar.
                mCallback = null;
            }
            return;
        }
        

        string assetBundleName = Path.GetFileNameWithoutExtension(this.mEquipLoads[index].fileName);
        string matColor = this.mEquipLoads[index].fileColor;
        var display = this.ReplacePart(this.mEquipLoads[index].fileName, assetBundleName, this.mEquipLoads[index].dummy);
        display.SetMatColor(matColor);
    }

    public RenderUnit ReplacePart(string assetBundleName, string asset, string dummy)
    {
        // Any part already at this dummy is detached first, so each dummy holds at most one
        // attached part.
        RUnit.DetachPart(dummy);
        var display = RUnit.AttachPart(dummy, dummy) as RenderUnit;
        BattleFactory.Instance.GameObjectAdapter.Load(assetBundleName, asset,
            delegate (bool succ, AssetObjectExt aoe)
            {
                // Late assets for a disposed UIUnit or part are unloaded, and the chain stops
                // without calling the callback.
                if (this.IsDisposed || display.IsDisposed)
                {
                    BattleFactory.Instance.GameObjectAdapter.Unload(ref aoe);
                    return;
                }

                this.OnLoadAttachFinish(display, succ, aoe);
            }, true, true);
        return display;
    }
    protected void OnLoadAttachFinish(RenderUnit displayCell, bool succ, AssetObjectExt aoe)
    {
        if (succ)
        {
            displayCell.SetModel(aoe);
        }
        // The index is advanced whether or not the load succeeded, so one failed part does not
        // stall the others.
        this.LoadEquip(++this.mEquipLoadIndex);
    }

    /// <summary>
    /// 播放动作
    /// </summary>
    /// <param name="ani"></param>
    /// <param name="wrapMode"></param>
    public void PlayAnim(String ani, WrapMode wrapMode = WrapMode.Once)
    {
        if (!this.IsDisposed)
        {
            mRUnit.PlayAnim(ani, false, wrapMode);
        }
        else
        {
            Debug.LogError("this.IsDisposed");
        }
    }

    public bool IsAnimPlaying(string name)
    {
        if (!this.IsDisposed)
        {
            return mRUnit.IsAnimPlaying(name);
        }
        Debug.LogError("this.IsDisposed");
        return false;
    }

    public void AddBuff(int buffid, int uilayer = 0,int uidepth=0)
    {
        BuffTemplate tbuff = TianyuBattleManager.Templates.GetBuff(buffid);

        // Unknown buffs, buffs without a named effect, a missing unit or a buff already attached
        // under the same id are ignored.
        if (tbuff == null || tbuff.BindingEffect == null || string.IsNullOrEmpty(tbuff.BindingEffect.Name) || mRUnit == null || mRUnit.GetPart(buffid.ToString()) != null)
        {
            return;
        }

        // The effect binds to root when it binds to the body or names no part; otherwise it binds
        // to the named part.
        string bindPart = tbuff.BindingEffect.BindBody || String.IsNullOrEmpty(tbuff.BindingEffect.BindPartName) ? "root" : tbuff.BindingEffect.BindPartName;
        var displayCell = mRUnit.AttachPart(buffid.ToString(), bindPart) as RenderUnit;
        BattleFactory.Instance.GameObjectAdapter.Load(tbuff.BindingEffect.Name, Path.GetFileNameWithoutExtension(tbuff.BindingEffect.Name),
                (bool succ, AssetObjectExt aoe) =>
                {
                    if (displayCell.IsDisposed)
                    {
                        BattleFactory.Instance.GameObjectAdapter.Unload(ref aoe);
                        return;
                    }

                    if (succ)
                    {
                        displayCell.SetModel(aoe);
                        // The UI depth and layer are applied only when at least one of them is
                        // non-zero.
                        if(uilayer != 0 || uidepth !=0)
                        {
                            UIDepthUnit.SetDepthByUI(aoe.gameObject, this.mRUnit.ObjectRoot, uidepth, false, uilayer);
                     
                       
                        }
                    }
                }
            , true, true);
    }

    public void RemoveBuff(int buffid)
    {
        if (mRUnit != null)
        {
            // The part name is the buff id as a string, which matches the name AddBuff attached it
            // under.
            mRUnit.DetachPart(buffid.ToString());
        }
    }

    public void SetLayer(int layer)
    {
        mRUnit.SetLayer(layer);
    }

    public void Parent(GameObject root)
    {
        this.mRUnit.Parent(root);
    }

}
