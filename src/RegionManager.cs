/*
 * Keeps the scene's region list, switches regions on or off by attribute type when decorations
 * change, and builds proximity triggers from region abilities. Init copies the regions and creates
 * one scene-transport trigger per transport ability and one gate trigger per open-gate ability.
 * BindActor must follow Init, because the trigger lists are created there. Update then polls every
 * trigger, gate triggers first. Each trigger fires once when the actor enters its circle and
 * rearms when the actor leaves or ReSend is called.
 */
using System;
using System.Collections.Generic;
using CommonAI.Zone.ZoneEditor;
using CommonAI.ZoneClient;
using CommonLang;
using TianyuCommon.Plugins;
using UnityEngine;

public class RegionManager
{
    public delegate void OnRegionChangedHandler(RegionData region);

    /// <summary>
    /// Raised once for every region whose Enable ChangeRegions sets, even when the value does not
    /// actually change.
    /// </summary>
    public event OnRegionChangedHandler OnRegionChanged;

    private List<RegionData> mRegions;
    private List<SceneTransRegion> mSceneTransRegionList;
    private List<OpenGateRegion> mGateRegionList;

    public void Init(SceneData sceneDatga)
    {
        // The List constructor copies the region references into a new list, so the triggers and
        // AllRegions share the same RegionData objects as the scene.
        mRegions = new List<RegionData>(sceneDatga.Regions);
        mSceneTransRegionList = new List<SceneTransRegion>();
        mGateRegionList = new List<OpenGateRegion>();
        // Must run after both trigger lists are created, since it clears and fills them.
        InitSceneTransRegion(mRegions);
    }

    /// <summary>
    /// Only the first attribute is read as the type. A decoration of one of the three listed types
    /// switches every region whose first attribute matches, so disabling a "type_boss" decoration
    /// disables all such regions.
    /// </summary>
    public void OnDecorationChanged(ZoneEditorDecoration ed)
    {
        string[] atts = ed.Data.Attributes;
        if (atts == null) return;
        string type = atts[0];
        if (type.Equals("type_monster")
            || type.Equals("type_item")
            || type.Equals("type_boss"))
        {
            ChangeRegions(type, ed.Enable);
        }
    }

    /// <summary>
    /// string.Equals is an exact, case-sensitive comparison. Regions without attributes are
    /// skipped, and the call does nothing before Init or after Dispose.
    /// </summary>
    private void ChangeRegions(string type, bool enable)
    {
        if (mRegions == null) return;
        foreach (RegionData region in mRegions)
        {
            if (region.Attributes == null) continue;
            string atrType = region.Attributes[0];
            if (type.Equals(atrType))
            {
                region.Enable = enable;
                if (OnRegionChanged != null)
                {
                    OnRegionChanged(region);
                }
            }
        }
    }

    #region PreDefine
    /// <summary>
    /// Returns the internal list itself, so callers see the Enable changes made by ChangeRegions.
    /// The result is null before Init and after Dispose.
    /// </summary>
    public List<RegionData> AllRegions()
    {
        return mRegions;
    }
    #endregion

    #region 场景切换
    /// <summary>
    /// Replaces any previously bound actor on every trigger.
    /// </summary>
    public void BindActor(ZoneObject actor)
    {
        for (int i = 0; i < mSceneTransRegionList.Count; i++)
        {
            mSceneTransRegionList[i].BindActor(actor);
        }
        for (int i = 0; i < mGateRegionList.Count; i++)
        {
            mGateRegionList[i].BindActor(actor);
        }
    }

    /// <summary>
    /// Clears each trigger's sent flag, so an actor already standing inside a region fires it on
    /// the next Update.
    /// </summary>
    public void ReSend()
    {
        for (int i = 0; i < mGateRegionList.Count; i++)
        {
            mGateRegionList[i].ReSend();
        }
        for (int i = 0; i < mSceneTransRegionList.Count; i++)
        {
            mSceneTransRegionList[i].ReSend();
        }
    }

    /// <summary>
    /// Affects gate triggers only. Passing false pauses their distance checks and leaves their sent
    /// flags as they are.
    /// </summary>
    public void JudgeDis(bool judge)
    {
        if (mGateRegionList == null) return;
        for (int i = 0; i < mGateRegionList.Count; i++)
        {
            mGateRegionList[i].JudgeDis(judge);
        }
    }

    /// <summary>
    /// The trigger lists are emptied rather than nulled, so later Update, BindActor and ReSend
    /// calls run without error and do nothing.
    /// </summary>
    public void Dispose()
    {
        mRegions = null;
        if (mSceneTransRegionList != null)
        {
            for (int i = 0; i < mGateRegionList.Count; i++)
            {
                mGateRegionList[i].Clear();
            }
            mSceneTransRegionList.Clear();
        }
        if (mGateRegionList != null)
        {
            for (int i = 0; i < mGateRegionList.Count; i++)
            {
                mGateRegionList[i].Clear();
            }
            mGateRegionList.Clear();
        }
    }

    private void InitSceneTransRegion(List<RegionData> list)
    {
        mSceneTransRegionList.Clear();
        mGateRegionList.Clear();
        RegionData region = null;
        List<RegionAbilityData> abilityList = null;
        // A region gets one trigger per matching ability, so a region with two transport abilities
        // produces two triggers.
        for (int i = 0; i < list.Count; i++)
        {
            region = list[i];
            abilityList = region.Abilities;
            if (abilityList == null || abilityList.Count == 0) continue;
            for (int j = 0; j < abilityList.Count; j++)
            {
                if (abilityList[j] is SceneTransportAbilityData)
                {
                    mSceneTransRegionList.Add(new SceneTransRegion(region, abilityList[j] as SceneTransportAbilityData));
                }
                if (abilityList[j] is OpenGateAbilityData)
                {
                    mGateRegionList.Add(new OpenGateRegion(region, abilityList[j] as OpenGateAbilityData));
                }
            }
        }
    }

    private void UpdateSceneTransRegion()
    {
        if (mSceneTransRegionList == null || mSceneTransRegionList.Count == 0) return;
        for (int i = 0; i < mSceneTransRegionList.Count; i++)
        {
            mSceneTransRegionList[i].Update();
        }
    }

    private void UpdateGateRegion()
    {
        if (mGateRegionList == null || mGateRegionList.Count == 0) return;
        for (int i = 0; i < mGateRegionList.Count; i++)
        {
            mGateRegionList[i].Update();
        }
    }

    public void Update()
    {
        UpdateGateRegion();
        UpdateSceneTransRegion();
    }

    private class SceneTransRegion
    {
        private SceneTransportAbilityData mData;
        private RegionData mRd;
        private ZoneObject mActor;
        private bool mInitFinish;
        private float mRadius;
        private bool mSendMsg = true;
        /// <summary>
        /// If either argument is null, mInitFinish stays false and Update never acts. The radius is
        /// a quarter of width plus height: W=10 and H=6 gives 4.
        /// </summary>
        public SceneTransRegion(RegionData rd, SceneTransportAbilityData data)
        {
            mData = data;
            mRd = rd;
            if (mData != null && mRd != null)
            {
                mRadius = (mRd.W + mRd.H) * 0.25f;
                mInitFinish = true;
            }
        }

        public void Clear()
        {
            mActor = null;
        }

        public void BindActor(ZoneObject actor)
        {
            mActor = actor;
        }

        public void ReSend()
        {
            // mSendMsg starts true, so a new trigger cannot fire until the actor has been outside
            // the circle or ReSend is called.
            mSendMsg = false;
        }

        /// <summary>
        /// Works as an edge trigger: the flag is cleared while the actor is outside and set when a
        /// request is sent from inside, so standing in the circle sends one request. Nothing is
        /// sent while the battle actor is following, and the flag stays clear so the request goes
        /// out once following ends.
        /// </summary>
        public void Update()
        {
            if (mActor != null && mInitFinish)
            {
                float dis = CMath.getDistance(mRd.X, mRd.Y, mActor.X, mActor.Y);
                if (dis < mRadius)
                {
                    if (!mSendMsg && TianyuBattle.Instance != null && TianyuBattle.Instance.Actor != null && !TianyuBattle.Instance.Actor.isFollow)//进入区域，发消息，允许再次触发
                    {
                        mSendMsg = true;
                        SendTransRequest();
                    }
                }
                else{
                    mSendMsg = false;
                }
            }
        }

        /// <summary>
        /// When networked, the scene change is requested by region name; otherwise the scene
        /// NextSceneID is loaded directly.
        /// </summary>
        private void SendTransRequest()
        {
            if (TianyuNetManage.Instance.IsNet)
            {
                GameSceneMgr.Instance.ChangeSceneByTransport(mRd.Name);
            }
            else
            {
                GameSceneMgr.Instance.ChangeSceneById(mData.NextSceneID, 0, false);
            }
        }
    }

    private class OpenGateRegion
    {
        private OpenGateAbilityData mData;
        private RegionData mRd;
        private ZoneObject mActor;
        private bool mInitFinish;
        private float mRadius;
        private bool mSendMsg = true;
        /// <summary>
        /// When false, Update skips the distance check entirely. Set through JudgeDis.
        /// </summary>
        private bool mDoJudge = true;

        public OpenGateRegion(RegionData rd, OpenGateAbilityData data)
        {
            mData = data;
            mRd = rd;
            if (mData != null && mRd != null)
            {
                mRadius = (mRd.W + mRd.H) * 0.25f;
                mInitFinish = true;
            }
        }

        public void Clear()
        {
            mActor = null;
        }

        public void BindActor(ZoneObject actor)
        {
            mActor = actor;
        }

        /// <summary>
        /// Uses the same enter-once logic as the transport trigger, but without the follow check.
        /// </summary>
        public void Update()
        {
            if (mActor != null && mInitFinish && mDoJudge)
            {
                float dis = CMath.getDistance(mRd.X, mRd.Y, mActor.X, mActor.Y);
                if (dis < mRadius)
                {
                    if (!mSendMsg)//进入区域，发消息，允许再次触发
                    {
                        mSendMsg = true;
                        SendTransRequest();
                    }
                }
                else
                {
                    mSendMsg = false;
                }
            }
        }

        public void ReSend()
        {
            mSendMsg = false;
        }

        public void JudgeDis(bool value)
        {
            mDoJudge = value;
        }

        /// <summary>
        /// The Lua call returns an object that is unboxed as a double before being truncated to
        /// int. The value is reset to 0 after the gate UI request, so each stored dungeon id is
        /// passed along only once.
        /// </summary>
        private void SendTransRequest()
        {
            int openDungeonId = (int)(double)luaFunction.Instance.doLuaFunction("GetOpenDungeonId");
            GateMgr.Instance.RequestGateUI(1, mData.ChapterId, mData.SubChapterId, openDungeonId);
            luaFunction.Instance.doLuaFunction("SetOpenDungeonId", 0);
        }
    }
    #endregion
}
