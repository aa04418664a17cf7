/*
 * Controls how a battle scene is presented on the client. It shows or hides units, info bars and
 * effects, and passes guide, story and treasure-map events to Lua functions; most of those Lua
 * calls are skipped when the project starts straight into a battle run. Two timed camera sequences
 * are driven from per-frame update methods. The dream sequence runs through doDreamCamera and
 * updateDream. The first-entry intro runs through FirstEntryScene, DoFirstEntrySceneCamera,
 * UpdateFirstEntrySceneCamera, OverFirstEntryScene and DelayShowFirstUI, in that order. Both
 * sequences share the mDoScreenMiddleText and mDoScreanTitleText flags, so each overlay text is
 * shown once per run. The file also handles a rocker cooldown, the reparenting of completed story
 * objects and a list of timed UI effects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using pomelo.item;
using TianyuCommon;
using pomelo.area;
using pomelo.common;

using CommonAI.Zone.ZoneEditor;
using CommonAI.Zone;
using CommonAI.ZoneClient;
using Assets.Scripts.Game.GameMenu;

public partial class TianyuBattle
{
    /// <summary>
    /// Sends the scene template id to Lua when the map is reached. If the battle is disposed or its
    /// layer is not initialised, it logs an error and returns without calling Lua.
    /// </summary>
    public void GuideArriveMap()
    {
        if (this.IsDisposed)
        {
            UnityEngine.Debug.LogError("this.IsDisposed");
            return;
        }

        if (!this.mLayerInited)
        {
            UnityEngine.Debug.LogError("!this.mLayerInited");
            return;
        }

        if (!Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
        {
            luaFunction.Instance.doLuaFunction("onArriveMap", new object[] { this.mSceneData.TemplateID });
        }
    }

    /// <summary>
    /// DelayShowFirstUI calls this once the normal UI is back after the first-entry intro.
    /// </summary>
    public void DoNoviceGuideCache()
    {
        if (!Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
        {
            luaFunction.Instance.doLuaFunction("DoNoviceGuideCache", new object[] { });
        }
    }

    public void NoviceGuideClear()
    {
        if (!Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
        {
            luaFunction.Instance.doLuaFunction("NoviceGuideClear", new object[] { });
        }
    }


	/// <summary>
	/// Each unit with an info bar has its bar, name, title and SOS button toggled together; units
	/// without an InfoBar are skipped. CG unit bars and the decoration info bars follow the same
	/// flag. doDreamCamera and the first-entry intro call this with false, and their restore steps
	/// call it with true.
	/// </summary>
	public void ShowAllUnitInfoBar(bool isShow)
    {
        if (this.IsDisposed)
        {
            UnityEngine.Debug.LogError("this.IsDisposed!");
            return;
        }

        this.LoopBattleObject(delegate(TianyuAICell obj)
        {
            TianyuAIUnit ai = obj as TianyuAIUnit;
            if (ai != null && ai.InfoBar != null)
            {
                ai.ShowBar(isShow);
                ai.ShowName(isShow);
                ai.ShowTitle(isShow);
                ai.ShowSOSButton(isShow);
            }

            return true;
        });

        foreach (CGUnit cg in this.mCGUnits.Values)
        {
            cg.ShowBar(isShow);
        }

        if (mDecoMgr != null)
        {
            mDecoMgr.SetVisibleInfoBar(isShow);
        }
    }

    public void ShowSceneSpell(bool flag)
    {
        try
        {
            this.LoopBattleObject(delegate(TianyuAICell obj)
            {
                TianyuAISpell ai = obj as TianyuAISpell;
                if (ai != null)
                {
                    ai.ShowSpell(flag);
                }

                return true;
            });        
        }
        catch (Exception ex)
        {
            // Only the stack trace is logged, not the exception message. An exception ends the
            // loop, so the remaining cells keep their old state.
            Debugger.LogError(ex.StackTrace);
        }
    }
	
    public void ShowAllUnit(bool flag)
    {
        try
        {
            // This walks mBattleObjects directly rather than going through LoopBattleObject. The
            // TianyuAIActor test comes first, so a cell of that type is never shown or hidden
            // here, even if it would also match the later type tests.
            foreach (TianyuAICell cell in this.mBattleObjects.Values)
            {
                if (cell is TianyuAIActor)
                {
                }
                else if (cell is TianyuAIUnit)
                {
                    TianyuAIUnit ai = cell as TianyuAIUnit;
                    if (ai != null)
                    {
                        ai.ShowUnit(flag);
                    }
                }
                else if (cell is TianyuAISpell)
                {
                    TianyuAISpell ai = cell as TianyuAISpell;
                    ai.ShowSpell(flag);
                }
            }

            foreach (CGUnit cg in this.mCGUnits.Values)
            {
                cg.ShowUnit(flag);
            }

            // Objects in the removed list get the same treatment, so objects still pending removal
            // follow the same visibility as live ones.
            foreach (RemovedObject r in this.mRemovedObjects)
            {
                if (r.removedObject is TianyuAIActor)
                {
                }
                else if (r.removedObject is TianyuAIUnit)
                {
                    TianyuAIUnit ai = r.removedObject as TianyuAIUnit;
                    if (ai != null)
                    {
                        ai.ShowUnit(flag);
                    }
                }
                else if (r.removedObject is TianyuAISpell)
                {
                    TianyuAISpell ai = r.removedObject as TianyuAISpell;
                    ai.ShowSpell(flag);
                }
            }
        }
        catch (Exception ex)
        {
            Debugger.LogError(ex.StackTrace);
        }
    }
    

    public void RefreshCD(PlayerCDEvent evt)
    {
        List<ZoneUnit.SkillState> skill_list = new List<ZoneUnit.SkillState>();
        if (this.Battle != null)
        {
            this.Battle.Actor.GetSkillStatus(skill_list);
        }
        if (evt.is_all)
        {
            for (int i = 0, Count = skill_list.Count; i < Count; i++)
            {
                ZoneUnit.SkillState state = skill_list[i];
            }
        }
        else
        {
            foreach (ZoneUnit.SkillState state in skill_list)
            {
                if (state.Data.TemplateID == evt.skill_template_id)
                {
                }
            }
        }
    }

    /// <summary>
    /// On units only the titles change, but the decoration manager's whole info bars are toggled,
    /// the same call that ShowAllUnitInfoBar makes.
    /// </summary>
    public void ShowAllUnitTitle(bool isShow)
    {
        this.LoopBattleObject(delegate(TianyuAICell obj)
        {
            TianyuAIUnit ai = obj as TianyuAIUnit;
            if (ai != null)
            {
                ai.ShowTitle(isShow);
            }

            return true;
        });

        if (mDecoMgr != null)
        {
            mDecoMgr.SetVisibleInfoBar(isShow);
        }
    }

    public void CloseSomeUI()
    {
        if (!Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
        {
            luaFunction.Instance.doLuaFunction("CloseSomeUI",new object[]{});
        }
    }

    public void ShowTempBagPack()
    {
        if (!Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
        {
            // needNotice starts true, is cleared in a city and is forced back to true for the
            // Net_GongHui_AnQuan battle type. So a city of that type passes true, and a city of
            // any other type passes false.
            bool needNotice = true;
            if (IsCity)
            {
                needNotice = false;
            }

            if (BattleClientData.Instance.BattleType == BattleClientType.Net_GongHui_AnQuan)
            {
                needNotice = true;
            }

            luaFunction.Instance.doLuaFunction("ShowTempBagPack", new object[] { needNotice });
        }
    }



    public void ShowAllPlayer(bool isShow)
    {
        // Only TianyuAIPlayer cells are changed. DoFirstEntrySceneCamera hides them and
        // DelayShowFirstUI shows them again.
        this.LoopBattleObject(delegate(TianyuAICell obj)
        {
            TianyuAIPlayer ai = obj as TianyuAIPlayer;
            if (ai != null)
            {
                ai.ShowUnit(isShow);
            }

            return true;
        });
    }

    public void showActorEffect(bool isShow)
    {
        this.Actor.ShowEffect(isShow);
    }

    public void showOtherPlayerEffect(bool isShow)
    {
        this.LoopBattleObject(delegate(TianyuAICell obj)
        {
            TianyuAIPlayer ai = obj as TianyuAIPlayer;
            if (ai != null)
            {
                ai.ShowEffect(isShow);
            }

            return true;
        });
    }

    public void ShowAllNPC(bool isShow)
    {
        this.LoopBattleObject(delegate(TianyuAICell obj)
        {
            TianyuAINPC ai = obj as TianyuAINPC;
            if (ai != null)
            {
                ai.ShowUnit(isShow);
            }

            return true;
        });
    }

    public void ShowAllPet(bool isShow)
    {        
        int index = 7;//7是隐藏宠物的位置  
        
        // This acts only when game setting 7 reads 1. With any other value pets are neither hidden
        // nor shown, so both the intro hide and the later show leave pets as they are.
        if (Assets.Scripts.Setting.ProjectSetting.GetGameSetting(index) == 1)
        {
            this.LoopBattleObject(delegate(TianyuAICell obj)
            {
                TianyuAIPet ai = obj as TianyuAIPet;
                if (ai != null)
                {
                    ai.ShowUnit(isShow);
                }

                return true;
            });
        }
    }

    protected string GetItemResourceName(ItemDetailInfoNew item)
    {
        // Asks Lua's config loader for a resource name built from the item's type, sub type, equip
        // position and weapon type. The result is cast to string, so a Lua value of any other type
        // throws InvalidCastException.
        return (string)luaFunction.Instance.doLuaFunction("LoadConfigParams", new object[] {4, "GetItemResourceName",item.type, item.sec_type, item.equip_pos, item.weapon_type});
    }

    //==========================梦境相关
    public void InitDreamCamera()
    {
        // Each direct child of MapNode whose name contains "Camera" is registered in DreamCamera
        // under its node name. Deeper descendants are not searched, and nothing is registered when
        // MapNode is missing.
        GameObject mapNode = GameObject.Find("MapNode");
        if (mapNode != null)
        {
            int child_cnt = mapNode.transform.childCount;
            for (int i = 0; i < child_cnt; ++i)
            {
                Transform camera_node = mapNode.transform.GetChild(i);
                if (camera_node.name.Contains("Camera"))
                {
                    this.DreamCamera.Add(camera_node.name, camera_node.gameObject);
                    // A name containing "01" starts the dream at once, but the lookup uses the
                    // fixed key "Camera01" and camera position 4. Only a node named exactly
                    // "Camera01" is therefore found; any other name leaves doDreamCamera switching
                    // nothing.
                    if (camera_node.name.Contains("01"))
                    {
                        this.doDreamCamera(true, "Camera01",4);
                        
                    }
                }
            }
        }
    }
    public void doDreamCamera(bool isShow,string key,int cameraIndex,float delay = 0)
    {
        // Which half runs when the delay ends is decided in updateDream by this flag: true
        // switches to the dream camera, false restores the HUD.
        mDreamCameraShow = isShow;
        if (isShow)
        {
            // isDoingDream is set even when the key is not in DreamCamera; all other state then
            // stays untouched.
            isDoingDream = true;
            GameObject dreamCameraNode = null;
            if (this.DreamCamera.TryGetValue(key,out dreamCameraNode))
            {
                this.curDreamCamera = dreamCameraNode;
                // The camera path's runTime becomes the length of the sequence that updateDream
                // counts toward.
                this.doDreamCameraTime = dreamCameraNode.GetComponent<cameraPath>().runTime;
                SetCanOperate(false);
                // With a delay of zero, the main camera is swapped for the dream camera here.
                // Otherwise updateDream swaps them when delayTime runs out.
                if (delay == 0)
                {
                    CameraManager.Instance.ChangeMainCameraPos(cameraIndex);
                    UnityEngine.Camera.main.gameObject.SetActive(false);
                    this.curDreamCamera.SetActive(true);
                }
                
                this.mDoScreenMiddleText = false;
                this.mDoScreanTitleText = false;
                this.doDreamCameraRunTime = 0;
                this.delayTime = delay;
                this.mDreamCameraIndex = cameraIndex;
                HudManager.Instance.Rocker.Visible = false;
                HudManager.Instance.HeroInfo.Hide(true);
                HudManager.Instance.SkillBar.Visible = false;
                
                HudManager.Instance.RollSkill.Visible = false;
                // Saving the show state before hiding lets updateDream's ResetVisible restore the
                // earlier state instead of forcing the control visible.
                HudManager.Instance.ChangeTarget.SaveShowState();
                HudManager.Instance.ChangeTarget.Visible = false;
                this.ShowAllUnitInfoBar(false);
            }
        }
        else 
        {
            // The one-second delay matches the one-second fade. Input and the HUD come back only
            // when updateDream sees this delay run out.
            delayTime = 1f;
            CameraManager.Instance.ResetCamera();
            iTween.CameraFadeTo(0, 1f);
        }
    }
    void updateDream(float delta)
    {
        // Nothing advances outside a dream scene. A pending delay takes priority over the run
        // timer, so the path does not advance while the start delay or the closing delay is
        // running.
        if (GameSceneMgr.Instance.isDreamScene)
        {
            if (delayTime > 0)
            {
                delayTime -= delta;
                // The branch fires only once delayTime drops below zero, after which the delay
                // branch is no longer entered.
                if (delayTime < 0)
                {
                    if (mDreamCameraShow)
                    {
                        UnityEngine.Camera.main.gameObject.SetActive(false);
                        this.curDreamCamera.SetActive(true);
                        CameraManager.Instance.ChangeMainCameraPos(mDreamCameraIndex);
                    }
                    else
                    {
                        // This half undoes everything doDreamCamera hid and unlocks input.
                        RemoveTargetInfo(lastShowInfounit);
                        isDoingDream = false;
                        SetCanOperate(true);
                        this.curDreamCamera.SetActive(false);


                        HudManager.Instance.Rocker.Visible = true;
                        HudManager.Instance.HeroInfo.Hide(false);
                        HudManager.Instance.SkillBar.Visible = true;
                        this.ShowAllUnitInfoBar(true);
                        HudManager.Instance.RollSkill.Visible = true;
                        HudManager.Instance.ChangeTarget.ResetVisible();

                        // Only the dream camera named Camera01 adds novice guide 100001 when it
                        // finishes.
                        if (this.curDreamCamera.name == "Camera01" && !Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
                        {
                            luaFunction.Instance.doLuaFunction("AddNoveceGuide", new object[] { 100001 });
                        }

                        // Clearing the camera and its run time stops both branches until
                        // doDreamCamera is called again.
                        this.curDreamCamera = null;
                        this.doDreamCameraTime = 0;
                        
                    }
                }
            }
            else if (doDreamCameraTime > 0)
            {
                // Example with a path runTime of 10: the middle text starts after 1 s, and the
                // title once 2 s or less remain, at 8 s. At 10 s doDreamCamera(false) starts the 1
                // s closing delay, after which the HUD returns.
                doDreamCameraRunTime += delta;
                
                if (this.doDreamCameraTime - doDreamCameraRunTime <= 0)
                {
                    this.doDreamCamera(false, string.Empty, 0);
                }
                else if (!this.mDoScreanTitleText && this.doDreamCameraTime - doDreamCameraRunTime <= 2)
                {
                    this.ShowScreenTiTleText(1);
                }

                // This check is a separate if, so the middle text can start in the same frame as
                // the title. Each text starts only once because the show methods set their flags.
                if (!this.mDoScreenMiddleText && doDreamCameraRunTime > 1)
                {
                    this.ShowScreenMiddleText(1);
                }
            }
        }
    }
    //==========================梦境相关end

    public void CloseUpEffct()
    {
        // A value of -1 means no level-up effect is tracked. After the effect is stopped, the
        // field is set back to -1, so a second call does nothing.
        int effectID = HudManager.Instance.expManager.m_iUpdateActionObj;
        if (effectID != -1 && this.Actor != null)
        {
            Actor.StopEffectById(effectID);
            HudManager.Instance.expManager.m_iUpdateActionObj = -1;
        }
    }

    //==========================首次进入的处理
    public bool FirstEntryScene()
    {
        // Returns true only when every check passes and an intro camera is found; that camera is
        // stored in mFirstEntryCamera. Any failed check returns false and leaves mFirstEntryCamera
        // unchanged.
        if (this.IsDisposed)
        {
            UnityEngine.Debug.LogError("this.IsDisposed");
            return false;
        }

        if (!this.mLayerInited)
        {
            UnityEngine.Debug.LogError("!this.mLayerInited");
            return false;
        }

        if (Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
        {
            return false;
        }

        // A config value of "0" for IS_OPEN_LOOK_SCENE turns the intro off for every scene.
        if (luaFunction.Instance.getLuaString("textConfig/ScreenText", "IS_OPEN_LOOK_SCENE").Equals("0"))
        {
            return false;
        }

        // The Lua result is unboxed to bool, so a null or non-bool return throws.
        if ((bool)luaFunction.Instance.doLuaFunction("IsDoneNoviceGuide", new object[] { this.mSceneData.TemplateID }))
        {
            return false;
        }

        GameObject mapNode = GameObject.Find("MapNode");
        if (mapNode != null)
        {
            // Passing true includes inactive objects. Only the first CameraEvent found is checked,
            // so if it is not named "Move" the method returns false even when another child would
            // match.
            CameraEvent ce = mapNode.GetComponentInChildren<CameraEvent>(true);
            if (ce != null && ce.gameObject.name.Equals("Move"))
            {
                mFirstEntryCamera = ce.gameObject;
                return true;
            }
        }

        return false;
    }

    private void AddFirstSceneNPC()
    {
        if (this.IsDisposed)
        {
            UnityEngine.Debug.LogError("this.IsDisposed");
            return;
        }

        if (!this.mLayerInited)
        {
            UnityEngine.Debug.LogError("!this.mLayerInited");
            return;
        }

        SceneData sceneData = this.mSceneData;
        List<CommonAI.Zone.ZoneEditor.UnitData> Units = sceneData.Units;

        // btlid grows by the running index, not by one. Units 0 to 3 get ids 50000, 50001, 50003
        // and 50006.
        uint btlid = 50000;
        for (int i = 0; i < Units.Count;++i )
        {
            btlid += (uint)i;
            UnitData ud = Units[i];
            // OverFirstEntryScene removes these story objects again through RemoveAllStoryObject.
            BattleStoryManager.GetInstance().AddStoryObject(ud.UnitTemplateID,new Vector2(ud.X,ud.Y),ud.Direction,btlid, null);
        }
    }

    public bool isDoFirstEntryScene()
    {
        return doFirstEntryCamera;
    }

    public void DoFirstEntrySceneCamera(bool isShow)
    {
        if (this.IsDisposed)
        {
            UnityEngine.Debug.LogError("this.IsDisposed");
            return;
        }

        if (!this.mLayerInited)
        {
            UnityEngine.Debug.LogError("!this.mLayerInited");
            return;
        }

        // Nothing happens unless FirstEntryScene stored a camera first.
        if (this.mFirstEntryCamera != null)
        {
            if (isShow)
            {
                iTween.CameraFadeAdd();
                iTween.CameraFadeFrom(1f, 0);
                this.mFirstEntryCamera.SetActive(true);
                Camera[] cms = this.mFirstEntryCamera.GetComponentsInChildren<Camera>(true);
                foreach (Camera cm in cms)
                {
                    // -2049 has every bit set except bit 11, so these cameras render every layer
                    // except layer 11.
                    cm.cullingMask = -2049;
                }

                // The battle camera is switched off so that only the intro cameras render.
                CameraManager.Instance.BattleCamera.camera.gameObject.SetActive(false);

                if (this.mFirstEntryCamera.GetComponent<CameraEvent>() != null)
                {
                    // The intro lasts the CameraEvent runTime plus one second; a runTime of 10
                    // gives 11. Without a CameraEvent on the root, mFirstEntryTime keeps its old
                    // value, and UpdateFirstEntrySceneCamera advances only while that value is
                    // above zero.
                    this.mFirstEntryTime = this.mFirstEntryCamera.GetComponent<CameraEvent>().runTime + 1;
                }

                this.mFirstEntryRunTime = 0;
                this.doFirstEntryCamera = true;

                this.ShowBlackBorder(true);
                int id = mSceneData.TemplateID;
                // The keys are built from the scene id, for example SOUND_DELAYTIME_1001 and
                // SOUND_PATH_1001. Both must be non-empty, and float.Parse throws on a delay that
                // is not a number.
                string soundTime = luaFunction.Instance.getLuaString("textConfig/ScreenText", "SOUND_DELAYTIME_" + id);
                string soundPath = luaFunction.Instance.getLuaString("textConfig/ScreenText", "SOUND_PATH_" + id);                
                if (soundTime != null && !soundTime.Equals(string.Empty)
                    && soundPath != null && !soundPath.Equals(string.Empty))
                {
                    float timeF = float.Parse(soundTime);

                    // The coroutine runs on GameGlobal, so the sound waits independently of this
                    // object.
                    GameGlobal.Instance.StartCoroutine(DoFirstEntrySceneSound(soundPath, timeF));
                }

                HudManager.Instance.Rocker.Visible = false;
                this.ShowAllUnitInfoBar(false);
                HudManager.Instance.MainMenuInfo.Visible = false;


                luaFunction.Instance.doLuaFunction("CloseNotMainUi", new object[] { });
                luaFunction.Instance.doLuaFunction("ShowHUD", new object[] { false });



                SetCanOperate(false);
                this.Actor.EnableRender(true);

                // The live players, pets and NPCs are hidden so that only the story NPCs added
                // next appear during the intro.
                this.ShowAllPlayer(false);
                this.ShowAllPet(false);
                this.ShowAllNPC(false);
                //添加故事类型的NPC
                AddFirstSceneNPC();
                if (mSeekTip != null && Instance.Actor.isFollow)
                {
                    mSeekTip.ShowGen(false);
                }

                luaFunction.Instance.doLuaFunction("CloseAllItemNotice", new object[] { });
                luaFunction.Instance.doLuaFunction("HideFightAnimation", new object[] { });
                HudManager.Instance.HeroInfo.Hide(true);
                HudManager.Instance.SmallMap.Visible = false;
                HudManager.Instance.expManager.Visible = false;
                HudManager.Instance.expManager.deleteUpAction(IsCity);

                // These flags are shared with the dream sequence. Resetting them lets the intro
                // show its own texts once.
                this.mDoScreenMiddleText = false;
                this.mDoScreanTitleText = false;
                AddSkipFirstEntrySceneBtn();
            }
            else
            {
                // UpdateFirstEntrySceneCamera counts down the 0.3 s delay and then calls
                // OverFirstEntryScene. Meanwhile the scene is recorded as done on the Lua side.
                this.mFirstEntryDelay = 0.3f;
                CameraManager.Instance.ResetCamera();
                if (!Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
                {
                    luaFunction.Instance.doLuaFunction("SaveNoviceGuide", new object[] { this.mSceneData.TemplateID });
                }
            }
        }
    }

    private void AddSkipFirstEntrySceneBtn()
    {
        // The label is created once and reused. OverFirstEntryScene disposes it and sets it to
        // null, so the next intro builds a new one.
        if (this.skipLabel == null)
        {
            this.skipLabel = new CommonUnity3D.UGUIEditor.UI.UELabel("skip", null, null, false);
            this.skipLabel.Name = "skip";
            this.skipLabel.Enable = true;
            this.skipLabel.EnableChildren = true;
            this.skipLabel.IsInteractive = true;
            this.skipLabel.TextGraphics.IsUnderline = true;

            // The tip layer's children are enabled here and disabled again in OverFirstEntryScene.
            NewUGuiManger.Instance.GetTipLayer().EnableChildren = true;
            this.skipLabel.Text = luaFunction.Instance.getLuaString("textConfig/AllText", "STORY_SKIP");
            this.skipLabel.event_PointerClick = this.SkipFirstEntryScene;
            // The label is right-aligned: on a 1280-wide screen a label 80 wide sits at X 1200, 15
            // units from the top.
            this.skipLabel.X = NewUGuiManger.Instance.ScreenWidth - this.skipLabel.Width;
            this.skipLabel.Y = 15;
            NewUGuiManger.Instance.LayerAddChild(this.skipLabel, NewUGui.UILayer.Tip);
            NewUGuiManger.Instance.SetTipDepth(this.skipLabel.Transform.gameObject, 100);
        }

        this.skipLabel.Visible = true;
    }

    private void SkipFirstEntryScene(CommonUnity3D.UGUI.DisplayNode sender, UnityEngine.EventSystems.PointerEventData e)
    {
        // These are the same steps as the false branch of DoFirstEntrySceneCamera, without its
        // disposed and layer checks. Each click restarts the 0.3 s delay and saves the guide
        // again.
        this.mFirstEntryDelay = 0.3f;
        CameraManager.Instance.ResetCamera();
        if (!Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
        {
            luaFunction.Instance.doLuaFunction("SaveNoviceGuide", new object[] { this.mSceneData.TemplateID });
        }
    }

    public IEnumerator DoFirstEntrySceneSound(string path, float time)
    {
        yield return new WaitForSeconds(time);
        TianyuSoundManager.GetTianyuInstance().PlaySound(path, false, false);
    }

    public void UpdateFirstEntrySceneCamera(float delta)
    {
        if (this.doFirstEntryCamera)
        {
            // Once the end has been requested, the delay branch wins and the run timer stops. When
            // the delay reaches zero or below, the intro is torn down.
            if (this.mFirstEntryDelay > 0)
            {
                this.mFirstEntryDelay -= delta;
                if (this.mFirstEntryDelay <= 0)
                {
                    this.OverFirstEntryScene();
                }
            }
            else if (this.mFirstEntryTime > 0)
            {
                this.mFirstEntryRunTime += delta;

                if (this.mFirstEntryTime - this.mFirstEntryRunTime <= 0)
                {
                    this.DoFirstEntrySceneCamera(false);
                }
                else if (!this.mDoScreanTitleText && this.mFirstEntryTime - this.mFirstEntryRunTime <= 2)
                {
                    this.ShowScreenTiTleText(0);
                }
                else if (!this.mDoScreenMiddleText && this.mFirstEntryRunTime > 2)
                {
                    this.ShowScreenMiddleText(0);
                }
            }
        }
    }

    private void OverFirstEntryScene()
    {
        // The tear-down undoes what DoFirstEntrySceneCamera(true) set up: overlay texts, black
        // border, story NPCs, skip label and the input lock.
        NewUGuiManger.Instance.GetTipLayer().EnableChildren = false;
        if (this.mFirstEntryMiddleText != null)
        {
            this.mFirstEntryMiddleText.Dispose();
        }
        if (this.mFirstEntryScreenText != null)
        {
            this.mFirstEntryScreenText.Dispose();
        }

        // A new fade overlay is added and faded. DelayDestoryFade removes it one second later.
        iTween.CameraFadeAdd();
        iTween.CameraFadeFrom(1, 0);
        iTween.CameraFadeTo(0, 1);

        this.ShowBlackBorder(false);
        BattleStoryManager.GetInstance().RemoveAllStoryObject();
        FloatingTipsU.Instance.Enable = true;
        if (skipLabel != null)
        {
            this.skipLabel.Dispose();
            this.skipLabel = null;
        }

        SetCanOperate(true);
        // mFirstEntryCamera must still be set here. ClearFirstEntrySceneData sets it to null only
        // later, in DelayShowFirstUI.
        this.mFirstEntryCamera.SetActive(false);
        this.Actor.EnableRender(true);
        // Clearing the flag stops UpdateFirstEntrySceneCamera at once, before the delayed UI comes
        // back.
        doFirstEntryCamera = false;
        // When CheckNpcTalk returns false, the normal UI returns after 1.2 s. Otherwise
        // CloseUIDoStory is called directly and DelayShowFirstUI is not started.
        if (!CheckNpcTalk(string.Empty))
        {
            GameGlobal.Instance.StartCoroutine(this.DelayShowFirstUI(1.2f));
        }
        else
        {
            CloseUIDoStory();
        }
        GameGlobal.Instance.StartCoroutine(DelayDestoryFade());
    }

    public IEnumerator DelayDestoryFade()
    {
        yield return new WaitForSeconds(1);
        iTween.CameraFadeDestroy();
    }

    private IEnumerator DelayShowFirstUI(float time)
    {
        yield return new WaitForSeconds(time);
        // Restores every unit, HUD part and menu that the intro hid, then hands control on to the
        // guide, story, seek, treasure-map and pet-talk steps.
        this.mFirstEntryTime = 0;
        this.ShowAllPlayer(true);
        this.ShowAllPet(true);
        this.ShowAllNPC(true);
        this.ShowAllUnitInfoBar(true);
        this.ClearFirstEntrySceneData();
        HudManager.Instance.MainMenuInfo.openFunctionUI();
        HudManager.Instance.MainMenuInfo.Visible = true;
        luaFunction.Instance.doLuaFunction("ShowHUD", new object[] { true });
        HudManager.Instance.HeroInfo.Hide(false);
        HudManager.Instance.SmallMap.Visible = true;
        HudManager.Instance.expManager.Visible = true;

        // The static touch flag is set together with the rocker's visibility, so the rocker
        // responds again as soon as it reappears.
        RockerHud.mCanTouchRocker = true;
        HudManager.Instance.Rocker.Visible = true;

        if (mSeekTip != null && Instance.Actor.isFollow)
        {
            mSeekTip.ShowGen(true);
        }

        DoNoviceGuideCache();
        CloseUIDoStory();
        DataMgr.Instance.UserData.CheckSeek();
        GetNextTreasureMap();
        //宠物对话
        luaFunction.Instance.doLuaFunction("CheckPetTalk", new object[] { 1100 });
        luaFunction.Instance.doLuaFunction("onFirstUIShow");

    }

    public void ClearFirstEntrySceneData()
    {
        this.mFirstEntryCamera = null;
        this.doFirstEntryCamera = false;
        this.mFirstEntryTime = 0;
    }


    public void ShowBlackBorder(bool isShow)
    {
        // Each true call creates and fades in a new border. A false call disposes the current one
        // and removes it from its parent, and it works even when no border exists.
        if (isShow)
        {
            this.mFirstBlackBorder = new Assets.Scripts.Game.Story.BlackBorderAnimationUI(null);
            NewUGuiManger.Instance.LayerAddChild(this.mFirstBlackBorder, NewUGui.UILayer.UI);
            this.mFirstBlackBorder.FadeIn();
        }
        else
        {
            if (this.mFirstBlackBorder != null)
            {
                this.mFirstBlackBorder.Dispose();
                this.mFirstBlackBorder.RemoveFromParent(true);
            }
            this.mFirstBlackBorder = null;
        }
    }

    public void ShowScreenMiddleText(int type = 0)
    {
        if (this.IsDisposed)
        {
            UnityEngine.Debug.LogError("this.IsDisposed");
            return;
        }

        if (!this.mLayerInited)
        {
            UnityEngine.Debug.LogError("!this.mLayerInited");
            return;
        }

        List<string> texts = new List<string>();//csv打乱顺序，所以用list
        // The flag is set before the config is read. If a parse throws, the text still counts as
        // shown and neither update loop retries it.
        this.mDoScreenMiddleText = true;
        int fontSize = 0;
        int lineSpace = 0;
        if (type == 0)
        {
            int id = this.mSceneData.TemplateID;
            // For example, scene 1001 with TEXT_LINE_1001 = "3" reads TEXT_1001_1 to TEXT_1001_3.
            // int.Parse throws when the count, font size or spacing value is empty or not a
            // number.
            int lintNum = int.Parse(luaFunction.Instance.getLuaString("textConfig/ScreenText", "TEXT_LINE_" + id));
            fontSize = int.Parse(luaFunction.Instance.getLuaString("textConfig/ScreenText", "TEXT_FONTSIZE_" + id));
            lineSpace = int.Parse(luaFunction.Instance.getLuaString("textConfig/ScreenText", "TEXT_LINESPACE_" + id));
            for (int i = 1; i <= lintNum; i++)
            {
                string tempSt = luaFunction.Instance.getLuaString("textConfig/ScreenText", "TEXT_" + id + "_" + i);
                texts.Add(tempSt);
            }
            
        }
        else if (type == 1)
        {
            string key = this.curDreamCamera.name;
            // Takes everything after the first seven characters of the camera node name as the
            // dream id; for "Camera01" that is "1", parsed as 1. A name without a number there
            // makes int.Parse throw.
            int dreamId = int.Parse(key.Substring(7));
            // Dream texts use the TEXT_DREAM_ prefixes, but the font size and spacing come from
            // the same TEXT_FONTSIZE_ and TEXT_LINESPACE_ keys as scenes; dream 1 reads
            // TEXT_FONTSIZE_1.
            int lintNum = int.Parse(luaFunction.Instance.getLuaString("textConfig/ScreenText", "TEXT_DREAM_LINE_" + dreamId));
            fontSize = int.Parse(luaFunction.Instance.getLuaString("textConfig/ScreenText", "TEXT_FONTSIZE_" + dreamId));
            lineSpace = int.Parse(luaFunction.Instance.getLuaString("textConfig/ScreenText", "TEXT_LINESPACE_" + dreamId));
            for (int i = 1; i <= lintNum; i++)
            {
                string tempSt = luaFunction.Instance.getLuaString("textConfig/ScreenText", "TEXT_DREAM_" + dreamId + "_" + i);
                texts.Add(tempSt);
            }
        }
       
        // With a line count of zero, or a type other than 0 or 1, the list stays empty and any
        // earlier middle text is kept.
        if (texts.Count > 0)
        {
            if (this.mFirstEntryMiddleText != null)
            {
                this.mFirstEntryMiddleText.Dispose();
            }
            mFirstEntryMiddleText = new Assets.Scripts.Game.Story.ScreenTextAnimationUI(null, texts, fontSize,lineSpace);
        }
    }

    public void ShowScreenTiTleText(int type = 0)
    {
        if (this.IsDisposed)
        {
            UnityEngine.Debug.LogError("this.IsDisposed");
            return;
        }

        if (!this.mLayerInited)
        {
            UnityEngine.Debug.LogError("!this.mLayerInited");
            return;
        }

        // As with the middle text, the flag is set first, so the title is attempted only once per
        // sequence.
        this.mDoScreanTitleText = true;
        string titleText1 = string.Empty;
        string titleText2 = string.Empty;
        if (type == 0)
        {
            int id = this.mSceneData.TemplateID;
            titleText1 = luaFunction.Instance.getLuaString("textConfig/ScreenText", "TITLE_" + id + "_1");
            titleText2 = luaFunction.Instance.getLuaString("textConfig/ScreenText", "TITLE_" + id + "_2");
        }
        else if (type == 1)
        {
            string key = this.curDreamCamera.name;
            int dreamId = int.Parse(key.Substring(7));
            // Only dream 1 has title keys. Other dream ids leave both strings empty, and no title
            // is shown.
            if (dreamId == 1)
            {
                titleText1 = luaFunction.Instance.getLuaString("textConfig/ScreenText", "TITLE_DREAM_1");
                titleText2 = luaFunction.Instance.getLuaString("textConfig/ScreenText", "TITLE_DREAM_2");
            }
        }
        // One non-empty line is enough to show a title. The previous title object is disposed
        // before the new one replaces it.
        if ((!titleText1.Equals(string.Empty) || !titleText2.Equals(string.Empty)))
        {
            if (this.mFirstEntryScreenText != null)
            {
                this.mFirstEntryScreenText.Dispose();
            }

            mFirstEntryScreenText = new Assets.Scripts.Game.Story.ScreenTextMoveAnimationUI(titleText1, titleText2);
        }
    }
    //==========================首次进入的处理end

    public void GetNextTreasureMap()
    {
        if (!Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
        {
            luaFunction.Instance.doLuaFunction("GetNextTreasureMap", new object[] { });
        }
    }

    public void SetTreasureMapFight(bool flag)
    {
        if (!Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
        {
            luaFunction.Instance.doLuaFunction("SetTreasureMapFight", new object[] { flag });
        }
    }

    //摇杆cd
    public void DoDelayRocker(int delayTime = 800)
    {
        // The default is 800. UpdateDelayRocker subtracts each delta from this value; with a delta
        // of 16, the cooldown ends on the 50th update, when the value reaches 0.
        mRockerDelayTime = delayTime;
        isRockerDelaying = true;
    }

    public void OverDelayRocker()
    {
        isRockerDelaying = false;
    }

    public void UpdateDelayRocker(int delta)
    {
        if (isRockerDelaying)
        {
            mRockerDelayTime -= delta;
            if (mRockerDelayTime <= 0)
            {
                OverDelayRocker();
            }

            // While the cooldown runs, each update only counts down. IsRockerDelay reports true
            // until the count reaches zero or OverDelayRocker is called.
            return;
        }


    }

    public bool IsRockerDelay()
    {
        return isRockerDelaying;
    }

    //剧情物件相关
    public void InitStoryGameObject()
    {
        if (this.IsDisposed)
        {
            UnityEngine.Debug.LogError("this.IsDisposed");
            return;
        }

        if (!this.mLayerInited)
        {
            UnityEngine.Debug.LogError("!this.mLayerInited");
            return;
        }

        if (Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
        {
            return;
        }

        // For indexes 1 to CONFIG_NUMBER_<id>, the keys "<id>_<i>" are built; scene 1001 with a
        // count of "2" gives 1001_1 and 1001_2. Keys already in the user's mStoryList are replayed
        // through MoveStoryGameObject.
        int id = this.mSceneData.TemplateID;
        GameObject mapNode = GameObject.Find("MapNode");
        string num = luaFunction.Instance.getLuaString("textConfig/SceneEffectConfig", "CONFIG_NUMBER_" + id);
        // An empty or missing count means the scene has no story objects and nothing is moved.
        if (string.IsNullOrEmpty(num))
        {
            return;
        }

        int intnum = int.Parse(num);
        for (int i = 1; i <= intnum; i++)
        {
            string objectList = luaFunction.Instance.getLuaString("textConfig/SceneEffectConfig", "OBJECT_" + id + "_" + i);
            string objectNode = luaFunction.Instance.getLuaString("textConfig/SceneEffectConfig", "OBJECT_ROOT_" + id + "_" + i);
            string key = id + "_" + i;
            if (DataMgr.Instance.UserData.mStoryList.Contains(key))
            {//完成
                MoveStoryGameObject(key);
            }
        }
    }

    public void MoveStoryGameObject(string key)
    {
        string objectList = luaFunction.Instance.getLuaString("textConfig/SceneEffectConfig", "OBJECT_" + key);
        // The config value is a comma-separated list of names. Each name is looked up under the
        // root node with FindChild.
        string[] listStr = objectList.Split(',');
        GameObject mapNode = GameObject.Find("MapNode");
        if (mapNode != null)
        {
            string objectNode = luaFunction.Instance.getLuaString("textConfig/SceneEffectConfig", "OBJECT_ROOT_" + key);

            int num = mapNode.transform.childCount;
            for (int i = 0; i < num; i++)
            {
                Transform child = mapNode.transform.GetChild(i);
                // Only direct children of MapNode are compared with the root name from
                // OBJECT_ROOT_<key>.
                if (child.name.Equals(objectNode))
                {
                    bool flag = false;
                    for (int j = 0; j < listStr.Length; j++)
                    {
                        Transform target = child.transform.FindChild(listStr[j]);
                        if (target != null)
                        {
                            flag = true;
                            // The found object moves one level up, to its parent's parent, and
                            // stays in the scene.
                            target.SetParent(target.parent.parent);
                        }
                    }

                    // The search stops at the first matching root where at least one target moved.
                    // If none moved there, later children with the same name are still tried.
                    if (flag)
                    {
                        break;
                    }
                }
            }
        }
        else
        {
            Debugger.LogWarning("MapNode is null");
        }
    }

    #region UI特效
    public void PlayEditorUIEff(string path, int time, float xPer, float yPer)
    {
        // The effect starts at once, and the list keeps it so that UpdateEditorUIEff can count
        // down its timeMS with each delta.
        EditorUIEff tempEff = new EditorUIEff();
        tempEff.path = path;
        tempEff.timeMS = time;
        tempEff.xPer = xPer;
        tempEff.yPer = yPer;
        tempEff.DoEffect();
        mEditorUIEffList.Add(tempEff);
    }

    private void UpdateEditorUIEff(int delta)
    {
        if (mEditorUIEffList.Count > 0)
        {
            for (int i = 0; i < mEditorUIEffList.Count; ++i)
            {
                mEditorUIEffList[i].Update(delta);
                // An effect whose timeMS has reached zero or below is taken out of the list here.
                // Distory is called only from ClearAllEditorUIEff.
                if (mEditorUIEffList[i].timeMS <= 0)
                {
                    mEditorUIEffList.RemoveAt(i);
                }
            }
        }
    }

    private void ClearAllEditorUIEff()
    {
        // Destroys the effect at the front and removes it, repeating until the list is empty, so
        // every effect still in the list is destroyed.
        while (mEditorUIEffList.Count > 0)
        {
            mEditorUIEffList[0].Distory();
            mEditorUIEffList.RemoveAt(0);
        }
    } 
    #endregion


    public partial class ScriptCommand
    {
        /// <summary>
        /// Holds a method name together with int and string parameter lists. Both lists start
        /// empty, so entries can be added without a null check.
        /// </summary>
        public string Method;
        public List<int> Parameter = new List<int>();
        public List<string> Parameter_String = new List<string>();
    }
}
