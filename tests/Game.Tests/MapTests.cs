using System;
using System.Collections.Generic;
using System.Linq;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor.UI;
using UnityEngine;
using Xunit;
using static TestWorld;

/// <summary>The map panel of the city (scene 10001, 200 x 200; its map art 400 x 400 px, centred at
/// (600, 320) of the screen, so a scene point (x, y) is on the screen at (400 + 2x, 520 - 2y)).</summary>
public class MapTests : WorldTest
{
    readonly TianyuBattle mBattle;

    public MapTests()
    {
        mBattle = TestWorld.City();
        RecordRequests();
        UIHost.Click("map");
        UnityHost.Frame();
    }

    static NewUGui Panel
    {
        get { return MapUI.GetInstance().xml; }
    }

    static List<DisplayNode> RouteDots()
    {
        return Panel.GetUI("wdc").AllChildren[0].AllChildren.Where(n => n.Name == "point" && n.Visible).ToList();
    }

    // The small map's button opens the map of the scene: its name, the places to go, a dot for
    // each unit where it stands; the world tab lists the cities and one takes the actor there.
    [Fact]
    public void MapShowsTheSceneAndTakesTheActorToACity()
    {
        Assert.True(UIHost.IsShown(Panel));
        Assert.Equal("Main City", ((TYLabel)UIHost.Find("bt")).Text);
        Assert.Equal(new[] { "Wolf Valley", "Chapter 1" }, Panel.GetUI("hdk").AllChildren.Select(row => ((TYLabel)Panel.GetUI(row, "mz2")).Text.Split('>', '<')[2]));
        DisplayNode actorDot = UIHost.Find("wdf/zj").Parent;
        Assert.Equal(new Vector2(200, 80), actorDot.Position2D);
        Assert.Equal(3, Panel.GetUI("wdf").AllChildren.Count(n => n.Name == "pointNode" && n.AllChildren[0].Name == "npc"));
        Assert.False(HudManager.Instance.Rocker.Visible);

        UIHost.Click("bt2");
        Assert.Equal("World Map", ((TYLabel)UIHost.Find("bt")).Text);
        Assert.Null(UIHost.Find("wdf"));
        UIHost.Click("mk1");
        Assert.DoesNotContain("area.playerHandler.changeArea", mRoutes);
        UIHost.Click("mk2");

        Assert.Contains("area.playerHandler.changeArea", mRoutes);
        TestWorld.Until(() => TianyuBattle.Instance != null && TianyuBattle.Instance.SceneData != null && TianyuBattle.Instance.SceneData.ID == 20001);
    }

    // A place of the list walks the actor there; the back key closes the open map, which
    // gives the joystick back.
    [Fact]
    public void PlaceOfTheListWalksThereAndBackClosesTheMap()
    {
        UIHost.Click("hdk/an");
        NewUGuiManger.Instance.CloseNowUi();

        Assert.False(UIHost.IsShown(Panel));
        Assert.True(HudManager.Instance.Rocker.Visible);
        Frames(30);
        Assert.True(mBattle.Actor.Y > 41);
        Assert.Equal(100, mBattle.Actor.X, 1);
    }

    // A tap on the map seeks the scene point under it: the route is drawn a dot every 10 px
    // from the actor to it, the arrow on its last dot; passed dots go as the actor walks.
    [Theory]
    [InlineData(600, 320, 100)]
    [InlineData(600, 240, 140)]
    [InlineData(600, 500, 10)]
    public void TapSeeksThePointUnderIt(float screenX, float screenY, float sceneY)
    {
        UIHost.Click(Panel.GetUI("wdf"), new Vector2(screenX, screenY));

        List<DisplayNode> dots = RouteDots();
        float way = Math.Abs(sceneY - 40) * 2;
        Assert.Equal((int)(way / 10), dots.Count);
        Assert.Equal(new Vector2(197.5f, sceneY * 2 - 2.5f), dots.Last().Position2D);
        Assert.Equal(new Vector2(197.5f, 80 + Math.Sign(sceneY - 40) * 10 - 2.5f), dots[0].Position2D);
        Frames(2);
        GameObject arrow = Panel.GetUI("wdc").Transform.Find("ef_ui_maparrow(Clone)").gameObject;
        Assert.True(arrow.activeSelf);
        Assert.Equal(dots.Last().Transform.position, arrow.transform.position);
        Frames(60);
        Assert.True(RouteDots().Count < dots.Count);
    }

    // A slanted leg gets dots 10 px apart along it; a leg under 10 px one dot at its end.
    [Fact]
    public void SlantedAndShortLegs()
    {
        MapUI.GetInstance().DrawSeekLine(new List<Vector2> { new Vector2(100, 40), new Vector2(130, 80), new Vector2(131, 81) });

        List<DisplayNode> dots = RouteDots();
        Assert.Equal(11, dots.Count);
        Assert.Equal(new Vector2(206, 88) - new Vector2(2.5f, 2.5f), dots[0].Position2D);
        Assert.Equal(new Vector2(260, 160) - new Vector2(2.5f, 2.5f), dots[9].Position2D);
        Assert.Equal(new Vector2(262, 162) - new Vector2(2.5f, 2.5f), dots[10].Position2D);
    }
}
