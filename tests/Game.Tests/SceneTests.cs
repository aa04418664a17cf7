using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor.UI;
using pomelo.area;
using StandIns;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static TestWorld;

/// <summary>The battle scene around the battle: boot, pushes, loading, reconnect, scene changes,
/// leaving, replays, gates and scene events (group D), from the city a new warrior enters.</summary>
public class SceneTests : WorldTest
{
    readonly TianyuBattle mCity;

    public SceneTests()
    {
        // A GM kick's mark stays for the whole run of the program; each test is a new session.
        GameSceneMgr.Instance.isGMKick = false;
        mCity = TestWorld.City();
        RecordRequests();
    }

    // The battle scene boots into the city: the net client of the city, the HUD with the role,
    // the loading screen gone, the Lua main script started (its gate dungeon 0 until set).
    [Fact]
    public void BattleSceneBootsIntoTheCity()
    {
        Assert.IsType<Assets.Scripts.Game.Battle.BattleClient.BattleClientNet_MainCity>(mCity);
        Assert.Equal("BattleRun", SceneManager.GetActiveScene().name);
        Assert.Equal("Aldren", Text("xzmn1"));
        Assert.False(LoadingUI.Instance.Visible);
        Assert.True(UGUIMgr.Instance.LuaMain.GetComponent<luaMain>().enabled);
        Assert.Equal(0.0, luaFunction.Instance.doLuaFunction("GetOpenDungeonId"));
    }

    // The guild battle icon comes with its time left and goes on type 0; other types change nothing.
    [Fact]
    public void GuildBattleIconPush()
    {
        string tag = UITAG.GetTag("GameUIGuildBattle").ToString();
        GameServer.Push("onShowGuildBattleIconPush", new ShowGuildBattleIconPush { type = 1, remain = 125 });
        Frames(1);
        Assert.Equal("02:05", ((UELabel)UIHost.Find(tag + "/lb_time")).Text);

        GameServer.Push("onShowGuildBattleIconPush", new ShowGuildBattleIconPush { type = 2 });
        Frames(1);
        Assert.NotNull(UIHost.Find(tag));

        GameServer.Push("onShowGuildBattleIconPush", new ShowGuildBattleIconPush { type = 0 });
        Frames(1);
        Assert.Null(UIHost.Find(tag));
    }

    // The prayer icon stays while prayers are left.
    [Theory]
    [InlineData(2, true)]
    [InlineData(0, false)]
    public void PrayerIconWhilePrayersLeft(int left, bool shown)
    {
        string tag = UITAG.GetTag("GameUIXiQian").ToString();
        GameServer.Push("onPrayLeftTimePush", new PrayLeftTimePush { left_num = 1, left_time = 60 });
        GameServer.Push("onPrayLeftTimePush", new PrayLeftTimePush { left_num = left, left_time = 30 });
        Frames(1);
        Assert.Equal(shown, UIHost.Find(tag) != null);
    }

    // A red-point push lights the menu button's dot.
    [Fact]
    public void RedPointPushLightsTheMenu()
    {
        int bag = UITAG.GetTag("GameUIBagPack");
        GameServer.Push("onRedHotFuncNumPush", new RedHotFuncNumPush { main_func_id = bag, sub_func_id = 3, func_num = 1 });
        Frames(1);
        Assert.Equal(1, DataMgr.Instance.RedPointManager.GetRedPoint(bag, 3));
        Assert.True(UIHost.IsShown(UIHost.Find("bt_bag/hd")));
    }

    // The loading bar rises by 0.5% a frame (added up in floats, as the game does) until the
    // scene is in, then shows 100% and goes.
    [Fact]
    public void LoadingBarRisesAFrameAtATime()
    {
        List<string> shown = new List<string>();
        GameSceneMgr.Instance.ChangeSceneById(20001, (int)PublicConst.SceneType.Dungeon);
        while (!GameSceneMgr.Instance.isLoadingComplate)
        {
            UnityHost.Frame();
            shown.Add(LoadingUI.Instance.mProgressText.text);
        }
        int full = shown.IndexOf("100%");
        Assert.True(full > 2);
        float bar = 0f;
        for (int i = 0; i < full; i++)
        {
            Assert.Equal(Mathf.CeilToInt(bar * 100) + "%", shown[i]);
            bar += 0.005f;
        }
        Assert.Equal("0%", shown[full + 1]);
        Assert.False(LoadingUI.Instance.Visible);
    }

    // A lost connection is taken up again: the wait indicator, then the scene reloaded online;
    // a second loss after that is noticed and taken up too.
    [Fact]
    public void LostConnectionReconnects()
    {
        TianyuBattle before = mCity;
        for (int drop = 1; drop <= 2; drop++)
        {
            GameServer.DropConnections();
            Frames(2);
            TestWorld.Until(() => TianyuBattle.Instance != null && TianyuBattle.Instance != before && TianyuBattle.Instance.Actor != null && GameSceneMgr.Instance.isLoadingComplate);
            before = TianyuBattle.Instance;
            Assert.Equal(drop, mRoutes.FindAll(r => r == "connector.entryHandler.reconnect").Count);
            Assert.Equal(drop, mRoutes.FindAll(r => r == "connector.roleHandler.bindPlayer").Count);
            Assert.NotNull(GameServer.Zone());
            Assert.False(BattleRun.PauseClient);
        }
    }

    // With the server gone, ten tries fail, then an alert takes the player back to login.
    [Fact]
    public void ServerGoneEndsInTheLoginScene()
    {
        GameServer.Stop();
        TestWorld.Until(() => UIHost.Find("lb_text") != null);
        Assert.Equal("Could not reconnect to the server. Back to the login screen.", Text("lb_text"));
        UIHost.Click("bt_ok");
        TestWorld.Until(() => SceneManager.GetActiveScene().name == "Login");
    }

    // A GM kick leaves at once; a login elsewhere asks first.
    [Theory]
    [InlineData(1, false)]
    [InlineData(0, true)]
    public void KickedOffTheServer(int fromGm, bool asks)
    {
        GameServer.Push("onKickPush", new KickPush { s2c_isFromGm = fromGm });
        Frames(1);
        GameServer.DropConnections();
        Frames(3);
        Assert.Equal(asks, UIHost.Find("lb_text") != null);
        if (asks)
        {
            UIHost.Click("bt_ok");
        }
        TestWorld.Until(() => SceneManager.GetActiveScene().name == "Login");
    }

    // Back from a pause at least the Lua side's HOLD_BACKGROUND_TIME long, the game leaves to
    // the login scene; a shorter one keeps it.
    [Theory]
    [InlineData("300", "BattleRun")]
    [InlineData("0", "Login")]
    public void LongPauseLeavesTheGame(string holdSeconds, string scene)
    {
        TestWorld.Lua("require('textConfig/System').HOLD_BACKGROUND_TIME = '" + holdSeconds + "'");
        try
        {
            UnityHost.SetFocus(false);
            UnityHost.SetFocus(true);
            Frames(2);
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
        }
        finally
        {
            TestWorld.Lua("require('textConfig/System').HOLD_BACKGROUND_TIME = '300'");
        }
    }

    // The scene type decides whether the player may seek there.
    [Theory]
    [InlineData(PublicConst.SceneType.MainCity, true)]
    [InlineData(PublicConst.SceneType.YeWaiPk, true)]
    [InlineData(PublicConst.SceneType.Dungeon, false)]
    public void SeekingAllowedBySceneType(PublicConst.SceneType type, bool canSeek)
    {
        GameSceneMgr.Instance.ChangeSceneById(20001, (int)type);
        Assert.Equal(canSeek, TianyuBattle.CanSeek);
    }

    // A world-map scene loads seamless under the ripple, and so does the scene after it; the
    // next one shows the loading screen again.
    [Fact]
    public void WorldMapLoadsSeamless()
    {
        List<bool> loadingScreen = new List<bool>();
        foreach (PublicConst.SceneType type in new[] { PublicConst.SceneType.ShiJian_New, PublicConst.SceneType.Dungeon, PublicConst.SceneType.Dungeon })
        {
            GameSceneMgr.Instance.ChangeSceneById(20001, (int)type);
            loadingScreen.Add(LoadingUI.Instance.Visible);
            TestWorld.Until(() => GameSceneMgr.Instance.isLoadingComplate);
            Assert.False(BattleRun.PauseClient);
            Assert.Equal("Aldren", Text("xzmn1"));
        }
        Assert.Equal(new[] { false, false, true }, loadingScreen);
    }

    // A server move picks the day or night resource of the scene.
    [Theory]
    [InlineData(1, "day;night", "day")]
    [InlineData(0, "day;night", "night")]
    [InlineData(0, "day", "before")]
    public void ChangeAreaPushPicksDayOrNight(int dayOrNight, string res, string picked)
    {
        DataMgr.Instance.UserData.specialSceneRes = "before";
        GameServer.Push("onChangeAreaPush", new ChangeAreaPush { s2c_sceneId = 10001, s2c_sceneType = 2, s2c_dayOrNight = dayOrNight, s2c_scene_res = res });
        Frames(1);
        Assert.Equal(picked, DataMgr.Instance.UserData.specialSceneRes);
    }

    // Entering the scene gives its line, shown on the small map.
    [Fact]
    public void EnterSceneGivesTheLine()
    {
        Assert.Equal("10001_1", GameSceneMgr.Instance.SceneInstanceId);
        Assert.Equal("1", Text("lb_line"));
    }

    // A PvP scene reports ready first; the full set-up waits for everyone.
    [Fact]
    public void PvpWaitsForEveryoneReady()
    {
        GameSceneMgr.Instance.ChangeSceneById(20001, (int)PublicConst.SceneType.PVP);
        TestWorld.Until(() => GameSceneMgr.Instance.isLoadingComplate);
        Assert.Contains("area.pvpHandler.pvpPlayerReady", mRoutes);
    }

    // Leaving the game tears the scene down and loads the login scene.
    [Fact]
    public void ExitGameGoesToLogin()
    {
        GameSceneMgr.Instance.ExitGame();
        Frames(2);
        Assert.Equal("Login", SceneManager.GetActiveScene().name);
        Assert.Null(TianyuBattle.Instance);
        Assert.Null(UIHost.Find("xzmn1"));
    }

    // An update started in the battle scene tears it down there (xiaobao) for the update
    // screen, which then goes to the login scene.
    [Fact]
    public void UpdateInTheBattleSceneTearsItDown()
    {
        UpdateUI.Instance.StartUpdate();
        Frames(1);
        Assert.Equal("BattleRun", SceneManager.GetActiveScene().name);
        Assert.Null(TianyuBattle.Instance);
        Assert.Null(UIHost.Find("xzmn1"));
        TestWorld.Until(() => SceneManager.GetActiveScene().name == "Login" || UIHost.Click("bt_ok") && false);
    }

    // A battle record plays as a replay of its scene; a missing record only reports its status.
    [Fact]
    public void BattleReplay()
    {
        string path = Path.Combine(Path.GetTempPath(), "replay-" + Guid.NewGuid().ToString("N") + ".gz");
        string record = "<record sceneID=\"20001\"><SceneInitB2C time=\"0\" SceneID=\"20001\"/>"
            + "<AddUnitB2C time=\"100\"><Info ObjectID=\"90\" TemplateID=\"20102\" X=\"60\" Y=\"60\"/></AddUnitB2C></record>";
        using (FileStream file = File.Create(path))
        using (GZipStream zip = new GZipStream(file, CompressionMode.Compress))
        {
            byte[] bytes = Encoding.UTF8.GetBytes(record);
            zip.Write(bytes, 0, bytes.Length);
        }
        List<string> status = new List<string>();

        GameSceneMgr.Instance.StartBattleReplay(new Uri(path + ".missing").AbsoluteUri, status.Add);
        Assert.Contains("404", status[0]);
        GameSceneMgr.Instance.StartBattleReplay(new Uri(path).AbsoluteUri, status.Add);
        Assert.Contains("200", status[1]);

        TestWorld.Until(() => TianyuBattle.Instance != null && TianyuBattle.Instance.IsReplay && TianyuBattle.Instance.GetBattleObject(90) != null);
        Assert.IsType<TianyuAIMonster>(TianyuBattle.Instance.GetBattleObject(90));
        Assert.Equal(PublicConst.SceneType.Local_Replay, DataMgr.Instance.UserData.mSceneType);
        Assert.Equal(20001, TianyuBattle.Instance.SceneData.ID);
        File.Delete(path);
    }

    // The guild battle's pushes reach the Lua side: its time as "mm:ss", and the call back asks
    // before entering the battle scene.
    [Fact]
    public void GuildBattlePushes()
    {
        TestWorld.LuaRecord("GongHui_ShowTime", "GongHui_ShowName");
        GameServer.Push("onRemainTimePush", new RemainTimePush { type = 1, remainTime = 125000 });
        GameServer.Push("onGuildNamePush", new GuildNamePush { blueName = "Wolves", redName = "Bears" });
        Frames(1);
        Assert.Equal(new[] { "GongHui_ShowTime 1 02:05", "GongHui_ShowName Wolves Bears" }, TestWorld.LuaCalls());

        GameServer.Push("onCallbackPush", new CallbackPush());
        Frames(1);
        Assert.Equal("<size=22><color=white>The guild chest has appeared. Enter the guild battle?</color></size>", Text("lb_text"));
        UIHost.Click("bt_ok");
        Assert.Contains("area.guildBattleHandler.enterBattleScene", mRoutes);
        Assert.Equal("01:02:05", GateMgr.Instance.GetTimeString(3725));
    }

    // A gate region asks the Lua side's gate panel for its gate, at the dungeon Lua holds.
    [Fact]
    public void GateRegionOpensTheGatePanel()
    {
        TestWorld.LuaRecord("RequestGateInfo");
        DataMgr.Instance.UserData.Seek(10001, 160, 100);
        TestWorld.Until(() => TestWorld.LuaCalls().Contains("RequestGateInfo 1 1 1"));
    }

    // The gate panel's choice enters the gate's dungeon offline; a gate the server doesn't
    // know leaves the player in the city.
    [Theory]
    [InlineData(1, 20001, false)]
    [InlineData(9, 10001, true)]
    public void EnterGateOfAChapter(int section, int scene, bool online)
    {
        GateMgr.Instance.EnterGate(1, 1, section, 0);
        Frames(2);
        TestWorld.Until(() => GameSceneMgr.Instance.isLoadingComplate);
        Assert.Equal(scene, TianyuBattle.Instance.SceneData.ID);
        Assert.Equal(online, TianyuNetManage.Instance.IsNet);
        Assert.False(LoadingUI.Instance.Visible);
    }

    // A team member's HP goes to the Lua side as a percentage, capped at 100; no max, no call.
    [Theory]
    [InlineData(350, 500, "UpdateTeamPlayer 2 70")]
    [InlineData(600, 500, "UpdateTeamPlayer 2 100")]
    [InlineData(350, 0, null)]
    public void TeamPlayerHpPercent(int hp, int max, string call)
    {
        TestWorld.LuaRecord("UpdateTeamPlayer");
        new GateMgr.TeamPlayer { Index = 2 }.UpdateBlood(0, hp, max);
        Assert.Equal(call == null ? new string[0] : new[] { call }, TestWorld.LuaCalls());
    }

    // The Lua side loads a unit's model by template.
    [Fact]
    public void LoadModelOfTemplate()
    {
        GameObject model = null;
        DataMgr.Instance.UserData.IsShowWeapon = true;
        GateMgr.Instance.LoadModel(1, 0, 1f, (obj, data) => model = obj);
        TestWorld.Until(() => model != null);
        Assert.Equal("role_0_1", model.name.Replace("(Clone)", string.Empty));
    }

    // An event pushed into the scene stands there until it is removed.
    [Fact]
    public void SceneEventsComeAndGo()
    {
        GameServer.Push("onSceneEventPush", new SceneEventPush { id = 700, templateId = 10101, name = "Chest", x = 90, y = 50 });
        Frames(1);
        Assert.NotNull(mCity.GetCGUnit(700));
        GameServer.Push("onRemoveSceneEventPush", new RemoveSceneEventPush { id = 700 });
        Frames(1);
        Assert.Null(mCity.GetCGUnit(700));

        // A removal or buff change that comes once the scene is gone is dropped, as an addition is.
        GameSceneMgr.Instance.ExitGame();
        Frames(2);
        mLogs.Clear();
        GameServer.Push("onRemoveSceneEventPush", new RemoveSceneEventPush { id = 700 });
        Frames(2);
        GameServer.Push("onChangeUnitBuffPush", new ChangeUnitBuffPush { unit_id = 700, buff_id = 10006, enable = 1 });
        Frames(2);
        Assert.Null(TianyuBattle.Instance);
        Assert.DoesNotContain(mLogs, l => l.Contains("NullReferenceException"));
    }

    // An NPC's event id picks the request it leads to.
    [Theory]
    [InlineData(50001, "area.eventActivityHandler.enterFight")]
    [InlineData(50002, "area.eventActivityHandler.treasureEvent")]
    [InlineData(60001, "area.eventActivityHandler.enterSingleDungeon")]
    public void NpcEventLeadsToItsRequest(int eventId, string route)
    {
        TianyuAIUnit elder = mCity.GetFirstBattleUnitByTemplate(10101);
        GamePlayMgr.Instance.DoNPCEvent(elder.ObjectID, eventId);
        TestWorld.Until(() => mRoutes.Contains(route));
    }

    // The offline battle starts the actor at the start region and pings the server every
    // 1000 frames.
    [Fact]
    public void OfflineBattleKeepsTheServerAwake()
    {
        TianyuBattle dungeon = TestWorld.Dungeon();
        Assert.Equal(20, dungeon.Actor.X, 0);
        Assert.Equal(20, dungeon.Actor.Y, 0);
        mRoutes.Clear();
        Frames(2000);
        Assert.Equal(2, mRoutes.FindAll(route => route == "connector.entryHandler.ping").Count);
    }

    // A monster killed offline drops its share of the dungeon's gold for the actor; with a
    // dark-matter unit (the Lua config names its template by scene) a dark-matter drop for it too.
    [Theory]
    [InlineData("0", 1)]
    [InlineData("20102", 2)]
    public void OfflineKillDrops(string darkMatter, int drops)
    {
        TestWorld.Lua("require('textConfig/DarkMatterConfig')[20001] = '" + darkMatter + "'");
        try
        {
            TianyuBattle dungeon = TestWorld.Dungeon();
            int before = ItemDropUnitManager.Instance.Count;
            ((BattleLocal)dungeon.Battle).Zone.Post(new CommonAI.Zone.UnitDeadEvent { object_id = dungeon.GetFirstBattleUnitByTemplate(20101).ObjectID });
            Frames(1);
            Assert.Equal(drops, ItemDropUnitManager.Instance.Count - before);
        }
        finally
        {
            TestWorld.Lua("require('textConfig/DarkMatterConfig')[20001] = '0'");
        }
    }
}
