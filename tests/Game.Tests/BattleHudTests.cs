using System.Linq;
using Assets.Scripts.Setting;
using CommonAI.Zone;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor.UI;
using pomelo.area;
using StandIns;
using UnityEngine;
using Xunit;
using static TestWorld;

/// <summary>
/// The battle overlay and the target panel in a team dungeon: the player walks from the city into
/// Wolf Valley (20001, 300 s) and the server starts the team dungeon there. The overlay is shown
/// as the battle clients show it (BattleClientLocal.InitUI; for a net battle the Lua side does),
/// to a role of the level that unlocks auto battle (textConfig/GameConfig Auto_Lv).
/// </summary>
public class BattleHudTests : WorldTest
{
    readonly TianyuBattle mBattle;

    public BattleHudTests()
    {
        TestWorld.City();
        GameSceneMgr.Instance.ChangeSceneByTransport("20001");
        TestWorld.Until(() => Entered(PublicConst.SceneType.Dungeon));
        GameServer.Push("onChangeAreaPush", new ChangeAreaPush { s2c_sceneId = 20001, s2c_sceneType = (int)PublicConst.SceneType.Dungeon_Team, s2c_dayOrNight = 1 });
        TestWorld.Until(() => Entered(PublicConst.SceneType.Dungeon_Team));
        mBattle = TianyuBattle.Instance;
        DataMgr.Instance.UserData.SetAttribute(UserDatas.NotiFyStatus.LEVEL, 18, false);
        RecordRequests();
    }

    public override void Dispose()
    {
        ProjectSetting.SetGameSetting(14, 0);
        base.Dispose();
    }

    static bool Entered(PublicConst.SceneType type, int scene = 20001)
    {
        return DataMgr.Instance.UserData.mSceneType == type && TianyuBattle.Instance != null && TianyuBattle.Instance.SceneData != null
            && TianyuBattle.Instance.SceneData.ID == scene && TianyuBattle.Instance.Actor != null && GameSceneMgr.Instance.isLoadingComplate;
    }

    static BattleClose Overlay
    {
        get { return HudManager.Instance.CloseHud; }
    }

    static NewUGui TargetPanel
    {
        get { return (NewUGui)NewUGuiManger.Instance.GetUIByName("kung_fox/ui_zjm_tou2.gui.xml"); }
    }

    static UEToggleButton AutoButton
    {
        get { return (UEToggleButton)Overlay.mRoot.GetUI("auto"); }
    }

    bool? Guard()
    {
        UnitGuardAction guard = GameServer.Zone().ReceivedActions.OfType<UnitGuardAction>().LastOrDefault();
        return guard == null ? (bool?)null : guard.guard;
    }

    // The overlay of a dungeon: exit, auto and auction buttons (its module open);
    // the dungeon's time runs down on it as "mm:ss".
    [Fact]
    public void OverlayShowsItsButtonsAndTheTimeLeft()
    {
        Overlay.Show();
        Frames(40);

        Assert.True(UIHost.IsShown(UIHost.Find("close")));
        Assert.True(UIHost.IsShown(AutoButton));
        Assert.False(AutoButton.IsChecked);
        Assert.True(UIHost.IsShown(UIHost.Find("sz")));
        Assert.Matches("^04:5[89]$", Text("sjs"));
        GameObject hourglass = Overlay.mRoot.GetUI("shalou").Transform.Find("ef_ui_hourglass(Clone)").gameObject;
        Assert.True(hourglass.activeSelf);
    }

    // The saved auto setting turns auto on at the start, except in team and PvP battles; the
    // trial panel shows in a trial.
    [Theory]
    [InlineData(PublicConst.SceneType.Dungeon_Team, 1, false, false)]
    [InlineData(PublicConst.SceneType.Normal, 1, true, false)]
    [InlineData(PublicConst.SceneType.Normal, 0, false, false)]
    [InlineData(PublicConst.SceneType.HeroShiLian, 1, true, true)]
    public void SavedAutoSettingAppliesOutsideTeamBattles(PublicConst.SceneType scene, int setting, bool auto, bool trial)
    {
        DataMgr.Instance.UserData.mSceneType = scene;
        BattleClientData.Instance.InitBattleType();
        ProjectSetting.SetGameSetting(14, setting);

        Overlay.Show();

        Assert.Equal(auto, AutoButton.IsChecked);
        Assert.Equal(auto ? true : (bool?)null, Guard());
        Assert.Equal(trial, UIHost.IsShown(Overlay.mRoot.GetUI("hero")));
    }

    // Below the level of Auto_Lv the auto button gives way to its lock, whatever the setting.
    [Fact]
    public void AutoBattleLockedBelowItsLevel()
    {
        DataMgr.Instance.UserData.SetAttribute(UserDatas.NotiFyStatus.LEVEL, 17, false);
        ProjectSetting.SetGameSetting(14, 1);

        Overlay.Show();

        Assert.False(UIHost.IsShown(AutoButton));
        Assert.True(UIHost.IsShown(Overlay.mRoot.GetUI("autolv")));
        Assert.Null(Guard());
    }

    // The auto button turns auto battle on and keeps the setting; the "hang" effect shows;
    // in a team battle auto counts as enabled once chosen.
    [Fact]
    public void AutoButtonTurnsAutoBattleOnAndKeepsTheSetting()
    {
        Overlay.Show();
        Frames(2);
        Assert.False(Overlay.isEnableAutoBattle());

        UIHost.Click("auto");

        Assert.True(AutoButton.IsChecked);
        Assert.True(Guard());
        Assert.Equal(1, ProjectSetting.GetGameSetting(14));
        Assert.Equal('1', PlayerPrefs.GetString("GameSetting").Split(',')[14][0]);
        Assert.True(AutoButton.Transform.Find("ef_ui_hang(Clone)").gameObject.activeSelf);
        Assert.True(Overlay.isEnableAutoBattle());
        UIHost.Click("auto");
        Assert.False(Guard());
        Assert.Equal(0, ProjectSetting.GetGameSetting(14));
    }

    // While the battle takes no orders the button springs back and the setting stays off.
    [Fact]
    public void AutoButtonSpringsBackWhileTheBattleTakesNoOrders()
    {
        Overlay.Show();
        mBattle.SetCanOperate(false);

        UIHost.Click("auto");

        Assert.False(AutoButton.IsChecked);
        Assert.Null(Guard());
        Assert.Equal(0, ProjectSetting.GetGameSetting(14));
    }

    // The exit button asks first; confirmed, the team dungeon is left for the city.
    [Fact]
    public void ExitAsksThenLeavesForTheCity()
    {
        Overlay.Show();

        UIHost.Click("close");
        Assert.Empty(mRoutes);
        Assert.Equal("<size=22><color=white>Leave the dungeon and go back to the city?</color></size>", Text("lb_text"));
        UIHost.Click("bt_ok");

        Assert.Equal(new[] { "area.teamDungeonHandler.leaveDungeon" }, mRoutes);
        TestWorld.Until(() => Entered(PublicConst.SceneType.MainCity, 10001));
    }

    // A result shows the win panel, which fades out in 1.5 s and leaves the exit effect;
    // after a result the exit button leaves at once.
    [Fact]
    public void ResultFadesAndThenExitLeavesAtOnce()
    {
        Overlay.Show();
        Frames(2);

        GateMgr.Instance.ShowWinEffect(true);
        Assert.True(UIHost.IsShown(Overlay.mRoot.GetUI("win")));
        Assert.False(UIHost.IsShown(Overlay.mRoot.GetUI("lose")));
        Frames(50);
        Assert.False(UIHost.IsShown(Overlay.mRoot.GetUI("win")));
        Assert.True(Overlay.mRoot.GetUI("close").Transform.Find("ef_ui_exit(Clone)").gameObject.activeSelf);

        UIHost.Click("close");
        Assert.False(PopupBox.Instance.IsShow);
        Assert.Equal(new[] { "area.teamDungeonHandler.leaveDungeon" }, mRoutes);
    }

    // The boss warning flashes and fades out in 3 s; the trial tip shows its text.
    [Fact]
    public void BossWarningFadesAndTrialTipShows()
    {
        Overlay.Show();

        GateMgr.Instance.ShowBossTip();
        GateMgr.Instance.ShowShiLianTip("Wave 2 of 5");

        DisplayNode warning = Overlay.mRoot.GetUI("effect");
        Assert.True(UIHost.IsShown(warning));
        Assert.Equal("Wave 2 of 5", ((UELabel)UIHost.Find("shiliantip")).Text);
        Frames(45);
        Assert.InRange(warning.Alpha, 0.4f, 0.6f);
        Frames(47);
        Assert.False(UIHost.IsShown(warning));
    }

    // Seconds as "mm:ss", minutes kept under an hour; none left shows the time-over text.
    [Theory]
    [InlineData(125, "02:05")]
    [InlineData(3700, "01:40")]
    [InlineData(0, "Time is up")]
    public void TimeLeftFormat(int seconds, string text)
    {
        Overlay.Show();
        ((UELabel)Overlay.mRoot.GetUI("sjs")).Text = "x";

        Overlay.ShowTime(seconds);

        Assert.Equal(text, ((UELabel)Overlay.mRoot.GetUI("sjs")).Text);
    }

    // The rainbow race time is "mm:ss:cc", red with a big countdown digit in its last 10 s.
    [Fact]
    public void RaceTimeTurnsRedForTheLastTenSeconds()
    {
        Overlay.Show();
        UELabel time = (UELabel)Overlay.mRoot.GetUI("sxz1");

        Overlay.ShowCaiHongTime(75000);
        Assert.Equal("01:15:00", time.Text);
        Assert.Equal(Color.white, time.FontColor);
        Assert.False(Overlay.mRoot.GetUI("dao").Visible);

        Overlay.ShowCaiHongTime(9345);
        Assert.Equal("00:09:45", time.Text);
        Assert.Equal(Color.red, time.FontColor);
        Assert.True(Overlay.mRoot.GetUI("dao").Visible);
        Frames(10);
        Assert.False(Overlay.mRoot.GetUI("dao").Visible);
    }

    // The boss coming into view fills the target panel: name, level, "hp/max(p%)", its buffs;
    // a blow eases the bar down.
    [Fact]
    public void BossInViewShowsTheTargetPanel()
    {
        TianyuAIUnit boss = mBattle.GetBattleObject(GameServer.Zone().Units.First(u => u.Info.TemplateID == 20102).ID) as TianyuAIUnit;
        GameServer.Zone().Post(new UnitBuffB2C { ObjectID = boss.ObjectID, BuffID = 10006, Enable = true });
        GameServer.PushZone();
        Frames(2);

        mBattle.ShowTargetInfoUI(boss);

        Assert.True(UIHost.IsShown(TargetPanel));
        Assert.Equal("Wolf King", Text("mz"));
        Assert.Equal("5", Text("dengji"));
        Assert.Equal("3000/3000(100%)", Text("gvh"));
        Assert.Single(TargetPanel.GetUI("bfff").AllChildren);
        GameServer.Zone().Post(new UnitValuesB2C { ObjectID = boss.ObjectID, HP = 1500, MaxHP = 3000 });
        GameServer.PushZone();
        TestWorld.Until(() => Text("gvh") == "1500/3000(50%)");
    }

    // The text rounds the percent up; below zero shows 0, above the maximum stays at 100%.
    [Theory]
    [InlineData(37, 120, "37/120(31%)")]
    [InlineData(-5, 120, "0/120(0%)")]
    [InlineData(130, 120, "130/120(100%)")]
    public void TargetHpText(int hp, int max, string text)
    {
        HudManager.Instance.TargetInfo.SetTargetHP(hp, max);

        Assert.Equal(text, ((UELabel)TargetPanel.GetUI("gvh")).Text);
    }

    // In battle a dead teammate calling for help shows its rescue button; the actor's tap asks
    // the server to revive it.
    [Fact]
    public void RescueButtonOfADeadTeammate()
    {
        UnitInfo warrior = (UnitInfo)GameServer.Zone().Templates.getUnit(2).Clone();
        uint mateId = GameServer.Zone().AddUnit(new CommonAI.Zone.Instance.AddUnit { info = warrior, editor_name = "mate", force = 0, player_uuid = "2002", pos = new CommonLang.Vector.Vector2(104, 44) }).ID;
        GameServer.Zone().Post(new UnitValuesB2C { ObjectID = mateId, HP = 0, MaxHP = warrior.MaxHP });
        GameServer.Zone().Post(new UnitDeadEvent { object_id = mateId });
        GameServer.PushZone();
        Frames(2);
        SOSInteractBarU rescue = GameObject.Find("SOSBarShowNode").GetComponentsInChildren<SOSInteractBarU>(true).Single();
        Assert.False(rescue.gameObject.activeSelf);

        GameServer.Push("onSosPush", new SOSPush { playerId = 2002 });
        Frames(2);
        Assert.True(rescue.gameObject.activeSelf);
        rescue.onPointUp();

        Assert.False(rescue.gameObject.activeSelf);
        Assert.Equal(new[] { "area.battleHandler.processHelpRelive" }, mRoutes);
    }

    // The actor's own revive closes its death panel.
    [Fact]
    public void ActorsReviveClosesTheDeathPanel()
    {
        LuaRecord("CloseUiByTag");
        GameServer.Push("onRelivePush", new RelivePush { playerId = int.Parse(mBattle.Actor.PlayerUUID) });
        Frames(1);

        Assert.Contains("CloseUiByTag " + UITAG.GetTag("GameUiCommonDead"), LuaCalls());
    }
}
