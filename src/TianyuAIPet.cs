/*
 * Client-side pet unit. It finds out whether it belongs to the local actor by matching the actor's
 * UUID with the pet's master UUID; if it does, HP changes go to the hero HUD, including a rebirth
 * countdown when the pet dies. After the model loads it adds bars, applies the name setting to
 * other players' pets, disables box colliders (re-enabled on dispose) and applies scene-based
 * visibility. Name change events from the server rename the pet.
 */
using CommonAIClient.Unity.Utils;
using CommonAIClient.Unity.Battle;
using CommonAI.Zone.Helper;
using CommonAI.ZoneClient;
using UnityEngine;
using TianyuCommon.Plugins;
using TianyuCommon.Message;
using TianyuCommon.PlayerVisibleData;
using Pomelo.DotNetClient;
using Assets.Scripts.Game.Story;
using Assets.Scripts.Setting;

/// <summary>
/// Pet
/// </summary>
public class TianyuAIPet : TianyuAIUnit
{
    GameObject obj;
    bool isSelfPet = false;

    public TianyuAIPet(TianyuBattle battleScene, ZoneUnit unit)
        : base(battleScene, unit, null)
    {
        // Unsubscribed in OnRemoved; removing a delegate built from the same instance method
        // matches this one.
        OnHPChange += new OnHPChangeHandle(TianyuAIPet_OnHPChange);
    }

    void TianyuAIPet_OnHPChange(int oldHP, int newHP, int maxHP)
    {
        // Only the local actor's own pet drives the HUD.
        if (isSelfPet)
        {
            RefreshPetHeadHP();
        }
    }

    public override void OnRemoved()
    {
        OnHPChange -= new OnHPChangeHandle(TianyuAIPet_OnHPChange);
        DisposeDelayMS = 0;
        base.OnRemoved();
    }

    public int PetLv
    {
        get
        {
            // Returns 0, after logging, when no visible info has been synced.
            if (VisibleInfo == null)
            {
                Debugger.LogError("PetVisibleInfo is NUll");
                return 0;
            }
            return VisibleInfo.BaseInfo.UnitLv;
        }
    }


    protected override void RegistAllObjectEvent()
    {
        base.RegistAllObjectEvent();
        this.RegistObjectEvent<TianyuUnitPetNameChangeEventB2C>(ObjectEvent_TianyuUnitPetNameChangeEventB2C);
    }

    private void ObjectEvent_TianyuUnitPetNameChangeEventB2C(TianyuUnitPetNameChangeEventB2C obj)
    {
        ObjectName = obj.PlayerName;
        setPetName();
    }

    protected override void OnLoadModelFinish(bool success, AssetObjectExt aoe)
    {
        base.OnLoadModelFinish(success, aoe);
        if (success)
        {
            PlayerVisibleDataB2C PlayerInfo = ZUnit.SyncInfo.VisibleInfo as PlayerVisibleDataB2C;
            if (PlayerInfo != null)
            {
                // A null Actor, or a different master UUID, marks the pet as not the player's own.
                if (Actor != null && Actor.PlayerUUID == PlayerInfo.BaseInfo.MasterUUId)
                {
                    isSelfPet = true;
                    RefreshPetHeadHP();
                }
                else
                {
                    isSelfPet = false;
                }
            }

            AddInfoBar();
            AddNumberBar();

            // Game setting 7 equal to 1 shows other players' pets and names; own pets are not
            // affected.
            bool isShowOtherName = ProjectSetting.GetGameSetting(7) == 1 ? true : false;
            if (PlayerInfo != null && Actor != null)
            {
                if (Actor.PlayerUUID != PlayerInfo.BaseInfo.MasterUUId)
                {
                    ShowName(isShowOtherName);
                }
            }

            // Colliders are turned off while the model is live and turned back on in OnDispose
            // before base disposal.
            BoxCollider[] colliders = ObjectRoot.GetComponentsInChildren<BoxCollider>();
            foreach (BoxCollider box in colliders)
            {
                box.enabled = false;
            }

            ShowPlayer();

            BattleStoryManager.GetInstance().AddStroyObjectCallBack(this);
        }
    }

    protected override void OnDispose()
    {
        BoxCollider[] colliders = ObjectRoot.GetComponentsInChildren<BoxCollider>();
        foreach (BoxCollider box in colliders)
        {
            box.enabled = true;
        }
        base.OnDispose();
    }

    public bool IsSelfPet()
    {
        return isSelfPet;
    }

    public void ShowPlayer()
    {
        if (RUnit == null)
        {
            return;
        }

        // In the scene types listed, the pet is always on the Default layer and shown; elsewhere
        // isSpecialSceneState decides.
        if (DataMgr.Instance.UserData.mSceneType != PublicConst.SceneType.LADDER
            && DataMgr.Instance.UserData.mSceneType != PublicConst.SceneType.Local_Replay
            && DataMgr.Instance.UserData.mSceneType != PublicConst.SceneType.Local_TeamReplay
            && DataMgr.Instance.UserData.mSceneType != PublicConst.SceneType.PVP
            && DataMgr.Instance.UserData.mSceneType != PublicConst.SceneType.ARENA_BATTLE
            && DataMgr.Instance.UserData.mSceneType != PublicConst.SceneType.Dungeon_Team
            && DataMgr.Instance.UserData.mSceneType != PublicConst.SceneType.LEAGON_MATCH
            )
        {
            if (isSpecialSceneState())
            {
                // In a special scene state the pet is moved to HideLayer and hidden.
                SetLayer(LayerMask.NameToLayer("HideLayer"));
                PlayerShow(false);
                ShowUnit(false);
            }
            else
            {
                ShowUnit(true);
                SetLayer(LayerMask.NameToLayer("Default"));
                ActionChange(ZUnit, ZUnit.CurrentState, null);
                PlayerShow(true);
                bool showOthers = ProjectSetting.GetGameSetting(7) == 1 ? true : false;
                TianyuAIActor main = Actor;
                PlayerVisibleDataB2C petInfo = ZUnit.SyncInfo.VisibleInfo as PlayerVisibleDataB2C;
                // Own pets, and pets whose owner cannot be determined, are shown; other players'
                // pets follow setting 7.
                if (main == null || petInfo == null || main.PlayerUUID == petInfo.BaseInfo.MasterUUId)
                {
                    ShowUnit(true);
                }
                else
                {
                    ShowUnit(showOthers);
                    ShowName(showOthers);
                }
            }
        }
        else
        {
            SetLayer(LayerMask.NameToLayer("Default"));
            PlayerShow(true);
        }
    }


    private void RefreshPetHeadHP()
    {
        HudManager.Instance.HeroInfo.SetPetHp(HP, MaxHP);
        if (HP <= 0)
        {
            TianyuUnitProperties properties = ZUnit.Info.Properties as TianyuUnitProperties;
            // Integer division turns the rebirth time from milliseconds into seconds, so 5500
            // shows as 5.
            HudManager.Instance.HeroInfo.ShowPetReset(true, (int)properties.PetRebirthTime / 1000);
        }
        else
        {
            HudManager.Instance.HeroInfo.ShowPetReset(false, 0);
        }
    }


    public void SetStoryPet()
    {
        // Hides the pet while a story sequence is running.
        if (StoryPlayer.GetInstance().GetStoryIsRunnting1())
        {
            IsShow = false;
        }
    }

}
