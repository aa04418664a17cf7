using System.Collections.Generic;
using System.Linq;
using CommonAI.Zone;
using CommonLang.Protocol;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor.UI;
using pomelo.area;
using StandIns;
using UnityEngine;
using Xunit;
using static TestWorld;

/// <summary>The HUD of the city a new warrior enters (scene 10001, actor at 100,40, 1000 HP).</summary>
public class HudTests : WorldTest
{
    readonly TianyuBattle mBattle;

    public HudTests()
    {
        mBattle = TestWorld.City();
        RecordRequests();
    }

    static NewUGui Panel(string path)
    {
        return (NewUGui)NewUGuiManger.Instance.GetUIByName(path);
    }

    static NewUGui Hero
    {
        get { return Panel("kung_fox/ui_zjm_tou1.gui.xml"); }
    }

    static string Text(NewUGui panel, string node)
    {
        return ((UELabel)panel.GetUI(node)).Text;
    }

    static void Push(IMessage message)
    {
        GameServer.Zone().Post(message);
        GameServer.PushZone();
        Frames(2);
    }

    // The battle scene's HUD: the hero (name, clock, network) and the joystick on the
    // HUD layer; the scene's own canvas drawn by the UI camera and fitted to the screen; all of it
    // hides and comes back.
    [Fact]
    public void HudHidesAndComesBack()
    {
        HudManager hud = HudManager.Instance;
        Canvas sceneCanvas = GameObject.Find("UGUI_ROOT").GetComponent<Canvas>();
        Assert.Same(UGUIMgr.Instance.UICamera, sceneCanvas.worldCamera);
        Assert.Equal(1, sceneCanvas.GetComponent<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight);
        Assert.Equal("Aldren", Text(Hero, "xzmn1"));
        Assert.Matches("^[0-2][0-9]:[0-5][0-9]$", Text(Hero, "sj"));
        Assert.True(UIHost.IsShown(Hero.GetUI("xh5")));
        Assert.True(UIHost.IsShown(Panel("kung_fox/ui_yaogan.gui.xml")));

        hud.HideAllHud(true);
        Assert.False(UIHost.IsShown(Hero));
        Assert.False(UIHost.IsShown(hud));
        Assert.False(hud.Rocker.Visible);

        hud.HideAllHud(false);
        Assert.True(UIHost.IsShown(Hero));
        Assert.True(hud.Rocker.Visible);
    }

    // Rebuilt HUD panels replace the main menu, close panel and progress bar: the old ones go.
    [Fact]
    public void RebuiltPanelsReplaceTheOldOnes()
    {
        NewUGui[] old = { Panel("kung_fox/ui_zjm_menu.gui.xml"), Panel("fuben_fox/ui_fuben_close.gui.xml"), Panel("kung_fox/ui_caijitiao.gui.xml") };

        HudManager.Instance.ReleaseUGui();
        HudManager.Instance.initlastUGUI();

        Assert.All(old, panel => Assert.True(panel.IsDisposed));
        Assert.False(Panel("kung_fox/ui_zjm_menu.gui.xml").IsDisposed);
    }

    // The red screen shows only while the hero's HP, as the zone sends it, is above 0 and
    // below 10%.
    [Theory]
    [InlineData(50, true)]
    [InlineData(0, false)]
    [InlineData(100, false)]
    public void RedScreenBelowTenPercentHp(int hp, bool shown)
    {
        Push(new UnitValuesB2C { ObjectID = mBattle.Actor.ObjectID, HP = 50, MaxHP = 1000 });
        Assert.NotNull(GameObject.Find("HongPing"));

        Push(new UnitValuesB2C { ObjectID = mBattle.Actor.ObjectID, HP = hp, MaxHP = 1000 });

        Assert.Equal(shown, GameObject.Find("HongPing") != null);
    }

    // The level, VIP and power pushes reach the hero panel; a new level fills the exp bar,
    // then plays the level-up, also when the new level starts with less exp than before.
    [Fact]
    public void LevelVipAndPowerPushes()
    {
        HudManager.Instance.addVipExpPush(3);
        HudManager.Instance.FightPowerPush(1200);
        Assert.Equal("3", Text(Hero, "va3"));
        Assert.Equal("1200", Text(Hero, "zl1"));
        Assert.Equal(1200, DataMgr.Instance.UserData.TryToGetIntAttribute(UserDatas.NotiFyStatus.FIGHTPOWER, 0));

        TianyuSoundManager.GetTianyuInstance().stopPlaySound();
        HudManager.Instance.LevelExpPush(1, 1, 30, 200);
        HudManager.Instance.LevelExpPush(1, 2, 10, 200);

        Assert.Equal("2", Text(Hero, "dj1"));
        Frames(2);
        Assert.Equal(1f, HudManager.Instance.expManager.Exp.fillAmount);
        Frames(1);
        Assert.Equal(0.05f, HudManager.Instance.expManager.Exp.fillAmount, 3);
        Frames(2);
        Assert.True(GameObject.Find("sound_Source").GetComponent<AudioSource>().isPlaying);
        Assert.NotNull(GameObject.Find("ef_ui_expupdate(Clone)"));
    }

    // A gain at the same level moves the bar 0.05 a frame up to the new share; a drop jumps
    // to it; pending exp shows on its own bar.
    [Fact]
    public void ExpBarMovesByStepsAndJumpsBack()
    {
        ExpManager exp = HudManager.Instance.expManager;
        HudManager.Instance.LevelExpPush(1, 1, 20, 100);
        Frames(10);
        Assert.Equal(0.2f, exp.Exp.fillAmount, 3);

        HudManager.Instance.LevelExpPush(1, 1, 35, 100);
        Frames(1);
        Assert.Equal(0.25f, exp.Exp.fillAmount, 3);
        Frames(3);
        Assert.Equal(0.35f, exp.Exp.fillAmount, 3);

        HudManager.Instance.LevelExpPush(1, 1, 10, 100);
        Assert.Equal(0.1f, exp.Exp.fillAmount, 3);

        exp.initSimulateExp();
        exp.AddSimulateExp(5);
        Frames(10);
        Assert.True(exp.mSimulateExp.gameObject.activeSelf);
        Assert.Equal(0.15f, exp.mSimulateExp.fillAmount, 3);
    }

    // In a PvP scene the hero panel takes its PvP layout and the values go there.
    [Fact]
    public void PvpSceneUsesThePvpLayout()
    {
        DataMgr.Instance.UserData.mSceneType = PublicConst.SceneType.PVP;

        HudManager.Instance.initLadderBattle();
        HudManager.Instance.HeroInfo.SetHP(400, 1000);

        Assert.False(UIHost.IsShown(Hero.GetUI("totalcontainers1")));
        Assert.True(UIHost.IsShown(Hero.GetUI("totalcontainers2")));
        Assert.Equal("400/1000", Text(Hero, "gvd3"));
        Assert.Equal(40, ((UEGauge)Hero.GetUI("xx3")).Value, 3);
    }

    // The actor's buffs line up on the hero panel, 24 px apart; a gone buff closes the row up.
    [Fact]
    public void ActorBuffsLineUp()
    {
        Push(new UnitBuffB2C { ObjectID = mBattle.Actor.ObjectID, BuffID = 81010, Enable = true });
        Push(new UnitBuffB2C { ObjectID = mBattle.Actor.ObjectID, BuffID = 10006, Enable = true });
        DisplayNode row = Hero.GetUI("bfff");
        Assert.Equal(new[] { 0f, 24f }, row.AllChildren.Select(icon => icon.X));

        Push(new UnitBuffB2C { ObjectID = mBattle.Actor.ObjectID, BuffID = 81010, Enable = false });

        Assert.Equal(new[] { 0f }, row.AllChildren.Select(icon => icon.X));
        Assert.Equal(new[] { 10006 }, HudManager.Instance.HeroInfo.buffList.Select(b => b.ID));
    }

    // The pet push shows the pet's head and level; its revive countdown runs a second at a time.
    [Fact]
    public void PetHeadAndReviveCountdown()
    {
        GameServer.Push("onUpdatePetSceneInfoPush", new UpdatePetSceneInfoPush { info = new pomelo.pet.PetSceneInfo { unit_id = 7, level = 12 } });
        Frames(2);
        Assert.True(UIHost.IsShown(Hero.GetUI("cwk")));
        Assert.Equal("12", Text(Hero, "cwdj"));

        HudManager.Instance.HeroInfo.ShowPetReset(true, 3);
        Assert.Equal("3", Text(Hero, "sxp"));
        Frames(31);
        Assert.Equal("2", Text(Hero, "sxp"));
        Frames(60);
        Assert.False(UIHost.IsShown(Hero.GetUI("sxp")));
    }

    // The potions button asks the server for the potions in use and opens their list.
    [Fact]
    public void PotionsButtonOpensTheList()
    {
        UIHost.Click("yaoji");
        Frames(2);

        Assert.Equal(new[] { "area.playerHandler.lookItemPharmacyInfo" }, mRoutes);
        Assert.True(UIHost.IsShown(Hero.GetUI("kuang")));
        UIHost.Click("yaoji");
        Assert.False(UIHost.IsShown(Hero.GetUI("kuang")));
        Assert.Single(mRoutes);
    }

    // A scene change shows the loading screen with a tip of the login texts and its percent,
    // then hides it.
    [Fact]
    public void LoadingScreenShowsATipAndItsPercent()
    {
        bool seen = false;
        GameSceneMgr.Instance.ChangeSceneByTransport("20001");

        TestWorld.Until(() =>
        {
            seen |= LoadingUI.Instance.Visible && LoadingUI.Instance.mProgressText.text.EndsWith("%");
            return seen && !LoadingUI.Instance.Visible && TianyuBattle.Instance != null && TianyuBattle.Instance.SceneData != null && TianyuBattle.Instance.SceneData.ID == 20001;
        });
        Assert.StartsWith("Tip: ", LoadingUI.Instance.mTips.text);
    }

    // Queued steps begin one a tick and each adds its share to the bar once it is over.
    [Fact]
    public void QueuedLoadingStepsAddTheirShare()
    {
        List<string> calls = new List<string>();
        Step first = new Step("a", calls);
        GameSceneMgr.Instance.Addload(first);
        GameSceneMgr.Instance.Addload(new Step("b", calls));
        GameSceneMgr.Instance.Addload(first);
        GameSceneMgr.Instance.ShowLoading();
        UnityEngine.UI.Text percent = LoadingUI.Instance.mProgressText;

        Frames(1);
        Assert.Equal(new[] { "a begin" }, calls);
        Assert.Equal("0%", percent.text);
        Frames(1);
        Assert.Equal("50%", percent.text);
        Frames(2);
        Assert.Equal(new[] { "a begin", "a over", "b begin", "b over" }, calls);
        Assert.False(LoadingUI.Instance.Visible);
    }

    class Step : Assets.Scripts.Game.GameMenu.Login.LoadingInterface
    {
        readonly string mName;
        readonly List<string> mCalls;

        public Step(string name, List<string> calls)
        {
            mName = name;
            mCalls = calls;
        }

        public override void LoadBegin()
        {
            mCalls.Add(mName + " begin");
        }

        public override bool LoadOver()
        {
            mCalls.Add(mName + " over");
            return true;
        }
    }

    // The battle HUD's zombie-match panel shows both counts and the time as "mm:ss"; an
    // effect stays for five seconds of match time.
    [Fact]
    public void ZombieHudShowsCountsTimeAndEffect()
    {
        JiangShiHud hud = HudManager.Instance.JiangShi;
        hud.Show(true);

        hud.UpdateData(3, 5, 3725);
        hud.PlayEffect("ef_ui_rage.assetbundles");
        Frames(1);

        Assert.Equal("3", Text(hud.mRoot, "ms2"));
        Assert.Equal("5", Text(hud.mRoot, "ms1"));
        Assert.Equal("02:05", Text(hud.mRoot, "sjj2"));
        Assert.Equal(1, hud.mRoot.GetUI("effect").Transform.childCount);
        hud.UpdateData(3, 5, 3730);
        Frames(15);
        Assert.Equal(1, hud.mRoot.GetUI("effect").Transform.childCount);
        hud.UpdateData(3, 5, 3731);
        Frames(15);
        Assert.Equal(0, hud.mRoot.GetUI("effect").Transform.childCount);
    }

    // While the actor seeks, its tip shows 80 px a step below the screen's middle; not in a
    // wedding seek; following the leader stops the seek.
    [Fact]
    public void SeekTipShowsWhileSeeking()
    {
        mBattle.InitSeekTip(2);
        DataMgr.Instance.UserData.Seek(10001, 100, 100);
        Frames(2);
        DisplayNode tip = NewUGuiManger.Instance.GetHUDLayer().AllChildren.First(n => n is CPJSprite);
        Assert.True(tip.Visible);
        Assert.Equal(NewUGuiManger.Instance.GetHUDLayer().Size2D.y / 2 - 160, tip.Y);

        DataMgr.Instance.UserData.isWeddingSeek = true;
        mBattle.ShowSeekAnim(true);
        Assert.False(tip.Visible);

        DataMgr.Instance.UserData.isWeddingSeek = false;
        float y = mBattle.Actor.Y;
        mBattle.ShowGenAnim(int.Parse(mBattle.Actor.PlayerUUID), true);
        Frames(10);
        Assert.Equal(y, mBattle.Actor.Y, 1);
    }

    // An invitation opens a confirm; declining a dungeon invitation tells the server; the badge
    // button shows the queued ones oldest first, and an answered one leaves the queue.
    [Fact]
    public void InvitationsConfirmAndQueue()
    {
        MessageTip.Instance.mListData.Clear();
        MessageTip.Instance.InsertData(MessageTip.TipType.Message_Moku, "Join the dungeon?", 7);
        MessageTip.Instance.InsertData(MessageTip.TipType.Message_Friends, "Be friends?", 8);
        Assert.Equal("Be friends?", ((UELabel)UIHost.Find("lb_text#2")).Text);
        PopupBox.Instance.Hide(true);

        MessageTip.Instance.onTouch();
        Assert.Equal("Join the dungeon?", ((UELabel)UIHost.Find("lb_text")).Text);
        UIHost.Click("bt_cancel");

        Assert.Equal(new[] { "area.mokuDungeonHandler.inviteAgree" }, mRoutes);
        Assert.Equal(new[] { 8 }, MessageTip.Instance.mListData.Select(d => d.id));

        MessageTip.Instance.InsertData(MessageTip.TipType.Message_Team, "Join the team?", 9);
        UIHost.Click("bt_ok");
        Assert.Equal(new[] { 8 }, MessageTip.Instance.mListData.Select(d => d.id));
    }

    // An NPC's talk bar sends the actor to it; a chest bar claims the treasure once; a label
    // follows its unit.
    [Fact]
    public void BarsOverUnits()
    {
        TianyuAICell merchant = mBattle.GetBattleObject(GameServer.Zone().Units.First(u => u.Info.TemplateID == 10102).ID);
        NpcInteractBarU talk = GameObject.Find("NpcTalkBarShowNode").GetComponentsInChildren<NpcInteractBarU>(true).First(b => b.parent == merchant.DummyRoot.transform.parent);
        talk.onPointUp();
        Assert.Equal((int)merchant.ObjectID, DataMgr.Instance.UserData.mTaskUnitId);

        TreasureBar chest = TreasureBar.AddInfoBar(mBattle.Actor.DummyRoot.transform.parent, Vector3.zero);
        chest.onPointUp();
        DataMgr.Instance.UserData.TreasureId = 5;
        DataMgr.Instance.UserData.TreasurePoint = "10001,100,40";
        chest.onPointUp();
        Frames(2);
        Assert.Equal(new[] { "area.rewardTaskHandler.completeFindItemTask" }, mRoutes);
        Assert.Equal(0, DataMgr.Instance.UserData.TreasureId);

        GameObject label = TextLabel.AddTextLabel(merchant.DummyRoot.transform.parent, Vector3.zero);
        TextLabel.SetText(label, "Merchant", Color.red, 20);
        Frames(1);
        Vector3 screen = Camera.main.WorldToScreenPoint(merchant.DummyRoot.transform.parent.position);
        Assert.Equal(new Vector3(screen.x, screen.y - 640, 0), label.transform.position);
        Assert.Equal("Merchant", label.GetComponent<UnityEngine.UI.Text>().text);
    }

    // A look-at event points the blinking arrows at the place from the actor, on the place's
    // side; hidden a while, they come back; they go once the actor is within 5 of it.
    [Fact]
    public void ArrowsPointAtThePlace()
    {
        LookAtTarget look = HudManager.Instance.TargetLook;
        Push(new LookAtEvent { target = string.Empty, x = 160, y = 100 });

        Assert.True(look.UIRoot.activeSelf);
        Assert.Equal(100, look.UIRoot.transform.localPosition.x);
        string lit = string.Concat(look.JianTou.Select(a => a.enabled ? 1 : 0));
        Frames(7);
        Assert.NotEqual(lit, string.Concat(look.JianTou.Select(a => a.enabled ? 1 : 0)));
        Vector2 away = new Vector2(100, 40 - mBattle.Actor.Info.BodyHeight) - new Vector2(160, 100);
        Assert.Equal(360 - Vector2.Angle(Vector2.up, away), look.UIZhuan.transform.localEulerAngles.z, 2);

        look.Hide(true);
        Frames(1);
        look.Hide(false);
        Assert.True(look.UIRoot.activeSelf);

        Push(new LookAtEvent { target = string.Empty, x = 101, y = 42 });
        Frames(1);
        Assert.False(look.UIRoot.activeSelf);
    }
}
