/*
 * Bridges the game client's battle and dungeon flow to the Lua UI layer and to the server socket.
 * Entry methods stop any pathfinding, send an enter or leave request and, on a 200 reply, load
 * battle data and switch scene. Guild-battle pushes are registered in Init and cached in private
 * fields; each handler compares the new values with the cached ones and forwards only the changed
 * groups to Lua display functions. Model loading attaches weapon assets to named bone nodes
 * through one shared asset loader. The singleton must have DoInit called before any guild-battle
 * push can reach it.
 */
using System;
using System.Collections.Generic;
using pomelo.area;
using Pomelo.DotNetClient;
using UnityEngine;
using CommonAI.Zone;
using System.IO;
using Assets.Scripts.Setting;
using ResourceManager;
using TianyuCommon.Plugins;

public class GateMgr {
    public delegate void LoadResCallBack(GameObject o, object userdata);
    private static GateMgr mInstance;

    /// <summary>
    /// Lazily creates the single instance on first access; the constructor registers nothing, so
    /// push handlers stay inactive until DoInit runs.
    /// </summary>
    public static GateMgr Instance {
        get {
            if (mInstance == null) {
                mInstance = new GateMgr();
            }
            return mInstance;
        }
    }

    /// <summary>
    /// Display state for one team member; HP holds a 0–100 percentage, not raw hit points.
    /// </summary>
    public class TeamPlayer {
        public int Index;
        public string Icon;
        public int Lv;
        public string Name;
        public bool DuiZhang;
        public int HP = 100;
        public string UUID;
        public TeamPlayer() {

        }
        /// <summary>
        /// Converts raw HP into a clamped percentage and pushes it to Lua under this member's
        /// Index. Example: newHP 350, maxHP 500 gives 350/500*100 = 70; 333/1000 gives 33.3,
        /// truncated to 33. When maxHP is zero or negative nothing changes and Lua is not called,
        /// which also avoids a division by zero.
        /// </summary>
        public void UpdateBlood(int oldHP, int newHP, int maxHP) {

            if (maxHP > 0) {
                HP = (int)((float)newHP / (float)maxHP * 100);
                if (HP > 100) {
                    HP = 100;
                }
                luaFunction.Instance.doLuaFunction("UpdateTeamPlayer", Index, HP);
            }
        }
    }

    /// <summary>
    /// One loader serves effects, models and weapons, and DestroyModel releases objects through
    /// this same instance.
    /// </summary>
    private AssetBoundleLoader mAssetloader = new AssetBoundleLoader();
    /// <summary>
    /// Blue (0) and red (1) guild scores as last pushed by the server.
    /// </summary>
    private int mJiFen0;
    private int mJiFen1;
    private int mPaiMing;
    private int myScore;
    /// <summary>
    /// Ready-phase countdown in milliseconds; while it is above zero, scores are hidden and the
    /// time is shown instead.
    /// </summary>
    private int mLastTime = 0;
    /// <summary>
    /// Formatted "mm:ss" text shared by both the ready and the battle countdown; whichever timer
    /// updated last decides what InitGongHuiTime shows.
    /// </summary>
    private string mLastTimeStr = string.Empty;
    /// <summary>
    /// Set from RemainTimePush; type 1 selects the battle timer, any other value the ready timer.
    /// </summary>
    private int mTimeType;
    private int mBattleTime = 0;
    private int mQi1 = 0;
    private int mQi2 = 0;
    private int mQi1_State = 0;
    private int mQi2_State = 0;
    private string mName1 = "123";
    private string mName2 = "456";
    ~GateMgr() {
    }
    /// <summary>
    /// In battle-only startup mode no network pushes are subscribed, so the guild-battle fields
    /// keep their initial values.
    /// </summary>
    private void Init() {
        if(ProjectSetting.IsStartWithBattleRun) {
            return;
        }
        TianyuNetManage.Instance.NetClient.GameSocket.onBattleDataPush(OnGongHuiDataNotify);
        TianyuNetManage.Instance.NetClient.GameSocket.onRemainTimePush(OnGongHuiTimeNotify);
        TianyuNetManage.Instance.NetClient.GameSocket.onCallbackPush(OnGongHuiBackNotify);
        TianyuNetManage.Instance.NetClient.GameSocket.onGuildNamePush(OnGongHuiNameNotify);
        TianyuNetManage.Instance.NetClient.GameSocket.onPopMapPush(OnGongHuiHelpNotify);
    }
    public void DoInit() {
        Init();
    }
    public void Dispose() {

    }
    #region SendRequest

    /// <summary>
    /// Stops any auto-seek first, then closes the current UI, opens the local gate UI and lets Lua
    /// select the dungeon and request chapter info.
    /// </summary>
    public void RequestGateUI(int gateType, int chapterId, int subChapterId, int dungeonId) {
        if (TianyuBattle.Instance != null) {
            TianyuBattle.Instance.StopSeek(true);
        }
        luaFunction.Instance.doLuaFunction("Close");
        GotoUI.GotoUiWithTag(UITAG.GetTag("GameUIGateLocal"));
        luaFunction.Instance.doLuaFunction("UpdateGateSelect", dungeonId);
        luaFunction.Instance.doLuaFunction("RequestGateInfo", gateType, chapterId, subChapterId);
    }

    public void EnterGate(int gateType, int chapterId, int sectionId, int sub) {
        luaFunction.Instance.doLuaFunction("CloseGateUI");
        Debugger.Log("申请进入Gated gateType=" + gateType + " chapterId=" + chapterId + " sectionid=" + sectionId + " sub=" + sub);
        if (TianyuBattle.Instance != null) {
            TianyuBattle.Instance.StopSeek(true);
        }
        // On an exception the error is logged, and since the response is then not a 200 success,
        // the else branch still closes the loading screen.
        TianyuNetManage.Instance.NetClient.GameSocket.dungeonHandler.onEnterSingleDungeonRequest(gateType, chapterId, sectionId, sub, (PomeloException ex, SingleDungeonEnterResponse responce) => {
            if (ex != null) {
                Debugger.LogError(ex.Message + "\n" + ex.StackTrace);
            }
            // Only status 200 loads battle data and changes scene; any other code or a null
            // response just closes loading.
            if (responce != null && responce.s2c_code == 200) {
                BattleClientData.Instance.InitData(responce);
                GameSceneMgr.Instance.ChangeSceneById(responce.s2c_enter_id, responce.scene_type);
            } else {
                GameSceneMgr.Instance.CloseLoading();
            }
        });
    }
    public void HideUI(bool h) {
        if (TianyuBattle.Instance != null) {
            TianyuBattle.Instance.HideUI(h);
        }
    }
    public void EnterGateByDungeonId(int dungeonId) {
        if (TianyuBattle.Instance != null) {
            TianyuBattle.Instance.StopSeek(true);
        }
        Debugger.Log("申请EnterGateByDungeonId=" + dungeonId);
        // Same success and failure path as EnterGate, but the dungeon is addressed by a single id.
        TianyuNetManage.Instance.NetClient.GameSocket.dungeonHandler.onEnterSingleDungeonByIDRequest(dungeonId, (PomeloException ex, SingleDungeonEnterByIDResponse responce) => {
            if (ex != null) {
                Debugger.LogError(ex.Message + "\n" + ex.StackTrace);
            }
            if (responce != null && responce.s2c_code == 200) {
                BattleClientData.Instance.InitData(responce);
                GameSceneMgr.Instance.ChangeSceneById(responce.s2c_enter_id, responce.scene_type);
            } else {
                GameSceneMgr.Instance.CloseLoading();
            }
        }, new TianyuNetManage.PackExtData(false, false));
    }
    /// <summary>
    /// Prefetches the next dungeon without changing scene: on success it switches to local mode
    /// (IsNet false), loads the battle data and stores the enter id in UserDatas for a later scene
    /// change. A failed reply leaves state untouched.
    /// </summary>
    public void getNextEnterGateByDungeonId(int dungeonId) {

        Debugger.Log("申请NextEnterGateByDungeonId=" + dungeonId);
        if (TianyuBattle.Instance != null) {
            TianyuBattle.Instance.StopSeek(true);
        }
        TianyuNetManage.Instance.NetClient.GameSocket.dungeonHandler.onEnterSingleDungeonByIDRequest(dungeonId, (PomeloException ex, SingleDungeonEnterByIDResponse responce) => {
            if (ex != null) {
                Debugger.LogError(ex.Message + "\n" + ex.StackTrace);
            }
            if (responce != null && responce.s2c_code == 200) {
                TianyuNetManage.Instance.IsNet = false;
                BattleClientData.Instance.InitData(responce);
                UserDatas.EnterSceneId = responce.s2c_enter_id;
            }
        }, new TianyuNetManage.PackExtData(false, false));
    }
    /// <summary>
    /// Leaves the current battle by the request that matches BattleType; IsNet is set to true
    /// before any request is sent.
    /// </summary>
    public void EnterCity() {
        luaFunction.Instance.doLuaFunction("closeUi", UITAG.GetTag("GameUIChat"));
        HudManager.Instance.CloseHud.ClearBoss();
        TianyuNetManage.Instance.IsNet = true;
        // Team, event, MiJing and field-PK battles all leave through the team dungeon handler.
        if (BattleClientData.Instance.BattleType == BattleClientType.Net_Team
            || BattleClientData.Instance.BattleType == BattleClientType.Net_Event
            || BattleClientData.Instance.BattleType == BattleClientType.Net_MiJing
            || BattleClientData.Instance.BattleType == BattleClientType.NET_YEWAI_PK
            ) {
            Debugger.Log("申请onLeaveDungeonRequest1");
            TianyuNetManage.Instance.NetClient.GameSocket.teamDungeonHandler.onLeaveDungeonRequest((PomeloException ex, leaveDungeonResponse re) => {
                if (ex != null) {
                    Debugger.LogError(ex.Message + "\n" + ex.StackTrace);
                }
            });
        }
        else if(BattleClientData.Instance.BattleType == BattleClientType.Net_Moku)
        {
            Debugger.Log("申请onLeaveDungeonRequest2");
            TianyuNetManage.Instance.NetClient.GameSocket.mokuDungeonHandler.onLeaveDungeonRequest((PomeloException ex, leaveMokuDungeonResponse re) => {
                if (ex != null)
                {
                    Debugger.LogError(ex.Message + "\n" + ex.StackTrace);
                }
            });
        }
        else if (BattleClientData.Instance.BattleType== BattleClientType.Net_GongHui_AnQuan) {
            TianyuNetManage.Instance.NetClient.GameSocket.playerHandler.changeCityRequest((PomeloException ex, ChangeCityResponse cb) => {
                if (ex != null) {
                    Debugger.LogError(ex.Message + "\n" + ex.StackTrace);
                }
            });
        } else if (BattleClientData.Instance.BattleType == BattleClientType.Local_Fam) {
            TianyuNetManage.Instance.IsNet = true;
            TianyuNetManage.Instance.NetClient.GameSocket.exploreHandler.closeExploreRequest((PomeloException ex, CloseExploreResponse cb) => {
                if (ex != null) {
                    Debugger.LogError(ex.Message + "\n" + ex.StackTrace);
                } else {
                    DataMgr.Instance.UserData.isFam = false;
                }
            });
        }
        else {
            Debugger.Log("onLeaveSingleDungeonRequest3");
            TianyuNetManage.Instance.NetClient.GameSocket.dungeonHandler.onLeaveSingleDungeonRequest((PomeloException ex, leaveSingleDungeonResponse re) => {
                if (ex != null) {
                    Debugger.LogError(ex.Message + "\n" + ex.StackTrace);
                }
                else
                {
                    if (TianyuBattle.Instance != null)
                    {
                        TianyuBattle.Instance.Clear();
                    }
                }
            });
        }
    }
    #endregion



    /// <summary>
    /// Only stores the UI id and parameter on GameSceneMgr; nothing in this class reads them back.
    /// </summary>
    public void OpenNextUI(int ui, int p) {

        GameSceneMgr.Instance.NextOpenUI = ui;
        GameSceneMgr.Instance.NextOpenP = p;
    }
    /// <summary>
    /// Both tip methods do nothing in battle-only startup mode or when the close HUD is missing.
    /// </summary>
    public void ShowBossTip() {
        if (!ProjectSetting.IsStartWithBattleRun) {
            if (HudManager.Instance.CloseHud != null) {
                HudManager.Instance.CloseHud.ShowBoss();
            }
        }
    }
    public void ShowShiLianTip(string s) {
        if (!ProjectSetting.IsStartWithBattleRun) {
            if (HudManager.Instance.CloseHud != null) {
                HudManager.Instance.CloseHud.SetShiLianTip(s, true);
            }
        }
    }
    public void DoWin(bool win, int unit) {
        if (TianyuBattle.Instance != null) {
            TianyuBattle.Instance.DoWin(win, unit);
        }
    }
    public void HideOther(bool show) {
        if (TianyuBattle.Instance != null) {
            TianyuBattle.Instance.HideIther(show);
        }
    }

    public void AutoBattle(bool canauto, bool isauto) {
        if (HudManager.Instance.CloseHud != null) {
            HudManager.Instance.CloseHud.SetAuto(canauto, isauto, true);
        }
    }
    public void CloseResult() {
        luaFunction.Instance.doLuaFunction("Close_TeamResult");
    }
    public void ShowWinEffect(bool win) {
        HudManager.Instance.CloseHud.ShowResult(win);
    }

    public void ClickPlayer(int index) {

    }



    /// <summary>
    /// Returns the unit template's file name, or an empty string when the id has no template.
    /// </summary>
    public string GetModeString(int id) {
        string p = string.Empty;
        UnitInfo unitInfo = TianyuBattleSystem.Instance.Templates.Templates.GetUnit(id);
        if (unitInfo != null) {
            p = unitInfo.FileName;
        }
        return p;
    }

    public void RequestMobaScore() {
        if (BattleClientData.Instance != null) {
            TianyuBattle.Instance.RequestScore(false);
        }
    }
    public void SetActorLocalMove(Vector2 pos, float angle) {
        if (TianyuBattle.Instance != null) {
            TianyuBattle.Instance.SetActorLocalMove(pos, angle);
        }
    }
    public void SetActorMove(Vector2 pos, float angle) {
        if (TianyuBattle.Instance != null) {
            TianyuBattle.Instance.SetActorMove(pos, angle);
        }
    }
    public void SetActorGrid(Vector2 pos, float angle, bool force) {

        if (TianyuBattle.Instance != null) {
            TianyuBattle.Instance.SetActorGrid(pos, angle, force);
        }
    }
    public void AddActorMoveList(int id, Vector2 pos, Action cb) {

        if (TianyuBattle.Instance != null) {
            TianyuBattle.Instance.AddActorMoveList(id, pos, cb);
        }
    }

    /// <summary>
    /// Only an accepted invite reaches Lua; a decline produces no call.
    /// </summary>
    void RequestInviteResult(bool agree, int id) {
        if (agree) {
            luaFunction.Instance.doLuaFunction("AgreeGateInvite", id);
        } else {
        }
    }

    /// <summary>
    /// Strips the extension to build the asset name, puts every node of the loaded effect on layer
    /// 9, and passes null user data to the caller. When no callback is given, the layer change is
    /// skipped as well.
    /// </summary>
    public void LoadEffect(string filename, LoadResCallBack back) {
        string name = Path.GetFileNameWithoutExtension(filename);
        mAssetloader.Load(filename, name,
        (GameObject obj, object data) => {
            if (back != null) {
                Transform[] ts = obj.GetComponentsInChildren<Transform>();

                foreach (var t in ts) {
                    t.gameObject.layer = 9;
                }
                back(obj, null);
            }
        }
        );
    }
    /// <summary>
    /// Does nothing if the unit id has no template. After the model loads, any weapons already
    /// hanging on its bind nodes are collected first, so a reused instance does not end up with
    /// duplicate weapons; new weapons load only when the user setting shows them.
    /// </summary>
    public void LoadModel(int id, int sex, float s, LoadResCallBack back) {
        UnitInfo info = TianyuBattleSystem.Instance.Templates.Templates.GetUnit(id);

        if (info != null) {
            string name = Path.GetFileNameWithoutExtension(info.FileName);


            mAssetloader.Load(info.FileName, name,
            (GameObject obj, object data) => {
                ClearWeapon(info, sex, s, obj);
                if (DataMgr.Instance.UserData.IsShowWeapon) {
                    LoadWeapon(info, sex, s, obj, back);
                } else {
                    if (back != null) {
                        back(obj, null);
                    }
                }
            }
            );
        }
    }
    public void DestroyModel(GameObject obj) {
        if (mAssetloader != null) {
            mAssetloader.DestroyResource(obj);
        }
    }
    private void LoadWeapon(UnitInfo info, int sex, float s, GameObject obj, LoadResCallBack back) {
        int loadcount = 0;
        TianyuUnitProperties p = info.Properties as TianyuUnitProperties;
        // The int sex is turned into its string and parsed back to the enum, so a value like 1
        // maps to the SexType member whose value is 1.
        List<WeaponChangeList> prvList = TianyuBattle.getWeaponResourceList((TianyuUnitBaseInfo.SexType)Enum.Parse(typeof(TianyuUnitBaseInfo.SexType), sex.ToString()), p.ServerData.Prop.UWeaponType);
        // loadcount is captured by every callback: it rises once per requested attachment and
        // falls as each one completes, and the model callback fires when it returns to zero.
        foreach (var weaponAttachment in prvList) {
            loadcount++;
            string name = Path.GetFileNameWithoutExtension(weaponAttachment.weaponAssetFileName);

            // The bind part name travels as the loader's user data and comes back as data, so each
            // callback can find its own attachment node.
            mAssetloader.Load(weaponAttachment.weaponAssetFileName, name, (GameObject o, object data) => {
                loadcount--;
                if (o != null) {
                    // The weapon is parented to the bind node with an identity local transform, so
                    // it takes on that node's position, scale and rotation; all its nodes move to
                    // the equipment layer.
                    GameObject obj2 = getObjonPart((string)data, obj);
                    if (obj2 != null) {
                        obj2.SetActive(true);
                        o.transform.SetParent(obj2.transform);
                        o.transform.localPosition = Vector3.zero;
                        o.transform.localScale = Vector3.one;
                        o.transform.localRotation = Quaternion.identity;
                        Transform[] ts = o.GetComponentsInChildren<Transform>();
                        foreach (var t in ts) {
                            t.gameObject.layer = HeroMask.EQUIP;
                        }
                    }
                    ScaleParticle(o, s);
                    if (loadcount == 0) {
                        if (back != null) {
                            back(obj, null);
                        }
                    }
                }
            }, weaponAttachment.BindPartName);
        }
    }

    /// <summary>
    /// Uses the same weapon list as LoadWeapon to find the bind nodes, then hands each existing
    /// child of those nodes to ResourceMgr for collection.
    /// </summary>
    private void ClearWeapon(UnitInfo info, int sex, float s, GameObject obj) {

        TianyuUnitProperties p = info.Properties as TianyuUnitProperties;
        List<WeaponChangeList> prvList = TianyuBattle.getWeaponResourceList((TianyuUnitBaseInfo.SexType)Enum.Parse(typeof(TianyuUnitBaseInfo.SexType), sex.ToString()), p.ServerData.Prop.UWeaponType);
        foreach (var weaponAttachment in prvList) {
            GameObject obj2 = getObjonPart(weaponAttachment.BindPartName, obj);
            if (obj2 != null) {
                for (int i = 0; i < obj2.transform.childCount; i++) {
                    GameObject ob = obj2.transform.GetChild(i).gameObject;
                    ResourceMgr.Instance.CollectUnitInstance(ob);
                }
            }
        }
    }

    /// <summary>
    /// GetComponentsInChildren includes the root itself and inactive children are skipped; the
    /// first node whose name matches exactly wins. Returns null for a null root or when no name
    /// matches.
    /// </summary>
    public static GameObject getObjonPart(string partname, GameObject gameobj) {
        GameObject o = null;
        if (gameobj != null) {
            Transform[] transforms = gameobj.GetComponentsInChildren<Transform>();
            string name = null;
            for (int i = 0; i < transforms.Length; i++) {
                name = transforms[i].name;
                if (name == partname) {
                    o = transforms[i].gameObject;

                    break;
                }
            }
        }

        return o;
    }
    /// <summary>
    /// Includes inactive particle systems. The scale is multiplied rather than set, so calling
    /// twice with 0.5 leaves a local scale of 0.25.
    /// </summary>
    public static void ScaleParticle(GameObject gameobj, float s) {
        ParticleSystem[] ps= gameobj.GetComponentsInChildren<ParticleSystem>(true);
        foreach (ParticleSystem p in ps) {
            p.scalingMode = ParticleSystemScalingMode.Local;
            p.transform.localScale *= s;
        }
    }

    /// <summary>
    /// Each field group is compared with the cached values, and only a changed group is saved and
    /// sent to Lua, which saves redundant UI calls on every push.
    /// </summary>
    private void OnGongHuiDataNotify(BattleDataPush msg) {
        if (mQi1_State!=msg.blueState||mQi2_State!=msg.redState) {
            mQi1_State = msg.blueState;
            mQi2_State = msg.redState;
            InitGongHuiQiState();
        }
        if (mJiFen0 != msg.blueScore || mJiFen1 != msg.redScore) {
            mJiFen1 = msg.redScore;
            mJiFen0 = msg.blueScore;
            InitGongHuiJiFen();
        }
        if (mQi1 != msg.blueFlags || mQi2 != msg.redFlags) {
            mQi1 = msg.blueFlags;
            mQi2 = msg.redFlags;
            InitGongHuiQi();
        }
        if (mPaiMing != msg.myRank || myScore != msg.myScore) {
            mPaiMing = msg.myRank;
            myScore = msg.myScore;
            InitGongHuiPaiMing();
        }
        // A new positive ready time restarts the ready phase, so the battle timer is reset to zero
        // and the display is refreshed with no time deducted.
        if (mLastTime != msg.remainReadyTime) {            
            mLastTime = msg.remainReadyTime;
            if (mLastTime > 0) {
                mBattleTime = 0;
                UpdateGongHuiTime(0);
            }
        }
    }
    /// <summary>
    /// Type 1 updates the battle timer and any other type the ready timer; UpdateGongHuiTime(0)
    /// then reformats the text without counting down.
    /// </summary>
    private void OnGongHuiTimeNotify(RemainTimePush msg) {
        mTimeType = msg.type;
        if (mTimeType == 1) {
            mBattleTime = msg.remainTime;
        } else {
            mLastTime = msg.remainTime;
        }
        UpdateGongHuiTime(0);
    }
    /// <summary>
    /// Shows the help in Lua and tells the server the map was shown; the reply is ignored.
    /// </summary>
    private void OnGongHuiHelpNotify(PopMapPush help) {
        luaFunction.Instance.doLuaFunction("GongHui_ShowHelp");
        TianyuNetManage.Instance.NetClient.GameSocket.guildBattleHandler.finishMapRequest((PomeloException ex, FinishMapResponse responce) => {
        });
    }

    /// <summary>
    /// Takes the prompt text from the Lua text table and wraps it in rich-text size and colour
    /// tags. Confirm sends the enter-battle-scene request; cancel does nothing.
    /// </summary>
    private void OnGongHuiBackNotify(CallbackPush msg) {

        string b = (string)luaFunction.Instance.doLuaFunction("getTextFormLua", "textConfig/AllText", "GongHuiBaoxiang");
        PopupBox.Instance.ShowConfirmAlert("<size=22><color=white>" + b + "</color></size>",
        () => {
            Debugger.Log("enterBattleSceneRequest");
            TianyuNetManage.Instance.NetClient.GameSocket.guildBattleHandler.enterBattleSceneRequest((PomeloException ex, EnterBattleSceneResponse re) => {
                if (ex != null) {
                    Debugger.LogError(ex.Message + "\n" + ex.StackTrace);
                }
            });
        },
        () => {

        });
    }

    private void OnGongHuiNameNotify(GuildNamePush msg) {
        mName1 = msg.blueName;
        mName2 = msg.redName;
        InitGongHuiName();
    }

    /// <summary>
    /// Pushes the whole cached guild-battle state to Lua again, for use when the UI is rebuilt.
    /// </summary>
    public void InitGongHuiData() {
        InitGongHuiJiFen();
        InitGongHuiTime();
        InitGongHuiPaiMing();
    }
    public void InitGongHuiTime() {
        if (mLastTime > 0) {
            luaFunction.Instance.doLuaFunction("GongHui_ShowTime", mTimeType, mLastTimeStr);
        }
        if (mTimeType == 1) {
            if (mBattleTime > 0) {
                luaFunction.Instance.doLuaFunction("GongHui_ShowTime", mTimeType, mLastTimeStr);
            }
        }
    }

    /// <summary>
    /// Scores are shown only when no ready countdown is running; flag counts, guild names and flag
    /// states are pushed in every case.
    /// </summary>
    public void InitGongHuiJiFen() {
        if (mLastTime <= 0) {
            luaFunction.Instance.doLuaFunction("GongHui_ShowJiFen", mJiFen0, mJiFen1);
        }
        InitGongHuiQi();
        InitGongHuiName();
        InitGongHuiQiState();
    }


    public void InitGongHuiQi() {
        luaFunction.Instance.doLuaFunction("GongHui_ShowQizi", mQi1, mQi2);
    }

    public void InitGongHuiName() {
        luaFunction.Instance.doLuaFunction("GongHui_ShowName", mName1, mName2);
    }

    public void InitGongHuiQiState() {
        luaFunction.Instance.doLuaFunction("GongHui_ShowQiState", mQi1_State, mQi2_State);
    }

    public void InitGongHuiPaiMing() {
        luaFunction.Instance.doLuaFunction("GongHui_ShowPaiMing", mPaiMing, myScore);
    }

    /// <summary>
    /// Subtracts t milliseconds and reformats the remaining time. Example: mLastTime 125000 gives
    /// minutes 125000/1000/60 = 2 and seconds 125 % 60 = 5, so "02:05". When the ready timer
    /// reaches zero or below, it is clamped to 0 and the scores are shown in its place.
    /// </summary>
    public void UpdateGongHuiTime(int t) {
        if (mLastTime > 0) {
            mLastTime -= t;
            if (mLastTime > 0) {
                mLastTimeStr = "mm:ss";
                mLastTimeStr = mLastTimeStr.Replace("mm", ((mLastTime / 1000 / 60) % 60).ToString("d2"));
                mLastTimeStr = mLastTimeStr.Replace("ss", ((mLastTime / 1000) % 60).ToString("d2"));
                InitGongHuiTime();
            } else {
                mLastTime = 0;
                InitGongHuiJiFen();
            }
        }
        // The battle timer counts down only under time type 1 and writes into the same text field;
        // reaching zero triggers no further display call.
        if (mTimeType == 1) {
            if (mBattleTime > 0) {
                mBattleTime -= t;
                if (mBattleTime > 0) {
                    mLastTimeStr = "mm:ss";
                    mLastTimeStr = mLastTimeStr.Replace("mm", ((mBattleTime / 1000 / 60) % 60).ToString("d2"));
                    mLastTimeStr = mLastTimeStr.Replace("ss", ((mBattleTime / 1000) % 60).ToString("d2"));
                    InitGongHuiTime();
                }
            }
        }
    }
    public bool IsInGongHuiZhan() {
        return false;
    }
    /// <summary>
    /// Returns false only inside the guild safe zone battle type.
    /// </summary>
    public bool IsShowGongHuiRenWu() {
        if (BattleClientData.Instance.BattleType == BattleClientType.Net_GongHui_AnQuan) {
            return false;
        }
        return true;
    }
    public bool isZuDuiZhan() {
        if (BattleClientData.Instance.BattleType == BattleClientType.Net_Team) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Takes whole seconds and returns "hh:mm:ss". Example: 3725 gives 3725/3600 = 1, (3725/60) %
    /// 60 = 2 and 3725 % 60 = 5, so "01:02:05".
    /// </summary>
    public string GetTimeString(int t) {
        string text = "hh:mm:ss";
        text = text.Replace("hh", ((t / 60 / 60) % 60).ToString("d2"));
        text = text.Replace("mm", ((t / 60) % 60).ToString("d2"));
        text = text.Replace("ss", ((t) % 60).ToString("d2"));
        return text;
    }
    public void SetPetTalk(string cont) {
        if (TianyuBattle.Instance != null) {
            TianyuBattle.Instance.SetPetTalk(cont);
        }
    }
    public void SetPlayerTalk(int id,string cont) {
        if (TianyuBattle.Instance != null) {
            TianyuBattle.Instance.SetPlayerTalk(id, cont);
        }
    }
    public void SetPetShow(bool show) {
        if (TianyuBattle.Instance != null) {
            TianyuBattle.Instance.SetAllPetVisible(show);
        }
    }
    public void NoticeQuit(string s,int t) {
        if (TianyuBattle.Instance != null) {
            TianyuBattle.Instance.InitQuit(s, t);
        }
    }
    /// <summary>
    /// Logs through the error channel with a fixed prefix; a null argument would throw on ToString.
    /// </summary>
    public void Print(object o) {
        Debugger.LogError("xyz    "+o.ToString());
    }
}
