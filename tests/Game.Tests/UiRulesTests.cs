/*
 * Tests of the game's UI rules: which widget each layout class becomes, when a label's outline
 * changes, how the gather progress bar times out and fires its callbacks, how red-point counts add
 * up, and where a soul chart row puts its node and line. xUnit builds a new instance for each
 * test, so the constructor gives every test a fresh world with a UI root. The layout test writes a
 * temporary file and sets a global flag, and puts both back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CommonUnity3D.UGUIEditor;
using CommonUnity3D.UGUIEditor.UI;
using UnityEngine;
using Xunit;

public class UiRulesTests
{
    public UiRulesTests()
    {
        // Fresh runs before UiRoot so the UI root is built in the new world.
        TestWorld.Fresh();
        TestWorld.UiRoot();
    }

    // Each editor class of a layout becomes the game's widget; unknown ones a plain canvas.
    [Theory]
    [InlineData("UELabel", typeof(TYLabel), false)]
    [InlineData("UEButton", typeof(UETextButton), false)]
    [InlineData("UEScrollPan", typeof(TYScrollPan), false)]
    [InlineData("UETextBoxHtml", typeof(UETextBoxHtml), false)]
    [InlineData("UETextBoxHtml", typeof(UERichTextBox), true)]
    [InlineData("UETextBox", typeof(UERichTextBox), true)]
    [InlineData("UEColorPicker", typeof(UECanvas), false)]
    public void LayoutClassesBecomeWidgets(string editorClass, Type widget, bool bitmapText)
    {
        // The file is written where CreateCS finds "tests/widget.gui.xml" below.
        string dir = Path.Combine(Application.dataPath, "Resources", "ui", "ui_edit", "tests");
        Directory.CreateDirectory(dir);
        // A root with one child named "w" whose class is the one under test, so GetUI("w") gets
        // that widget.
        File.WriteAllText(Path.Combine(dir, "widget.gui.xml"),
            "<component class=\"com.g2d.studio.ui.edit.gui.UERoot\" name=\"root\">"
            + "<component class=\"com.g2d.studio.ui.edit.gui." + editorClass + "\" name=\"w\"/></component>");
        // The flag is static and global; with it set, UETextBoxHtml and UETextBox become
        // UERichTextBox instead.
        UIEditor.GlobalUseBitmapText = bitmapText;
        try
        {
            NewUGui ui = NewUGui.CreateCS("tests/widget.gui.xml", NewUGui.UILayer.UI, 0);

            Assert.IsType<UERoot>(ui.mRoot);
            Assert.IsType(widget, ui.GetUI("w"));
        }
        finally
        {
            // Reset even when an assertion fails, so later tests see the default.
            UIEditor.GlobalUseBitmapText = false;
            Directory.Delete(dir, true);
        }
    }

    // A label's outline follows the outline setting at its next change of text.
    [Fact]
    public void LabelOutlineFollowsTheSettingOnNewText()
    {
        NewUGui ui = NewUGui.CreateCS("kung_fox/ui_caijitiao.gui.xml", NewUGui.UILayer.HUD, 0);
        TYLabel label = (TYLabel)ui.GetUI("labelname");
        label.setBorderSize(Color.black, 1, 1);
        UnityEngine.UI.Outline outline = label.UnityObject.GetComponent<UnityEngine.UI.Outline>();

        label.setUseOutLine(false);
        label.Text = "a";
        Assert.False(outline.enabled);
        label.setUseOutLine(true);
        // Setting the same text again leaves the outline off; only the change to "b" applies the
        // new setting.
        label.Text = "a";
        Assert.False(outline.enabled);
        label.Text = "b";
        Assert.True(outline.enabled);
    }

    // The bar fills over CD seconds of ticks in ms and ends with ok, once.
    [Fact]
    public void GatherBarFillsThenFiresOk()
    {
        JinDuTiao bar = new JinDuTiao();
        List<string> calls = new List<string>();
        bar.Show(new JinDuTiao.JinDuInfo
        {
            CD = 3,
            Desc = "gather",
            JOk = () => calls.Add("ok"),
            JCancel = () => calls.Add("cancel"),
            JPro = p => calls.Add(p.ToString("0.00")),
        });
        UEGauge gauge = (UEGauge)bar.mRoot.GetUI("jdt");

        // 1500 of 3000 ms is half: the gauge reads 50 on a 0–100 scale while JPro gets 0.50.
        bar.Update(1500);
        Assert.Equal(50f, gauge.Value, 3);
        // 2500 ms gives 0.83; the next 500 ms reaches 3000 and fires ok with no 1.00 report. After
        // that, the extra 1000 ms and Clear(false) add nothing.
        bar.Update(1000);
        bar.Update(500);
        bar.Update(1000);
        bar.Clear(false);

        Assert.Equal(new[] { "0.50", "0.83", "ok" }, calls);
        Assert.False(bar.mRoot.Visible);
    }

    // A stop fires cancel, or ok, once; a bar with no CD never ends by itself.
    [Theory]
    [InlineData(false, "cancel")]
    [InlineData(true, "ok")]
    public void GatherBarClearFiresOnce(bool ok, string fired)
    {
        JinDuTiao bar = new JinDuTiao();
        List<string> calls = new List<string>();
        // The cancel callback comes before ok here, and there is no progress callback; a CD of 0
        // means no time limit.
        bar.ShowFromLua(0, "gather", (int)JinDuTiao.JinDuType.Quan, () => calls.Add("cancel"), () => calls.Add("ok"), null);
        bar.Update(100000);
        Assert.Empty(calls);

        // Only the first Clear fires its callback; the second, with the other flag, fires neither.
        bar.Clear(ok);
        bar.Clear(!ok);

        Assert.Equal(new[] { fired }, calls);
    }

    // The bar type picks the bar, the ring or neither, and the click catcher.
    [Theory]
    [InlineData(JinDuTiao.JinDuType.Tiao, true, false, false)]
    [InlineData(JinDuTiao.JinDuType.Quan, false, true, false)]
    [InlineData(JinDuTiao.JinDuType.Kong, false, false, true)]
    [InlineData(JinDuTiao.JinDuType.Touming, false, false, false)]
    public void GatherBarTypeShowsItsParts(JinDuTiao.JinDuType type, bool barShown, bool ringShown, bool catchesClicks)
    {
        JinDuTiao bar = new JinDuTiao();
        // The root shows for every type; only Tiao shows "bg", only Quan shows "dy1", only Kong
        // enables "bgclick".
        bar.Show(new JinDuTiao.JinDuInfo { CD = 1, Desc = "gather", ShowType = type });

        Assert.True(bar.mRoot.Visible);
        Assert.Equal(barShown, bar.mRoot.GetUI("bg").Visible);
        Assert.Equal(ringShown, bar.mRoot.GetUI("dy1").Visible);
        Assert.Equal(catchesClicks, bar.mRoot.GetUI("bgclick").Enable);
    }

    // Counts per child tag; listeners hear the main tag's sum; the child list is "3,7,".
    [Fact]
    public void RedPointsSumChildCounts()
    {
        UIRedPointManager redPoints = DataMgr.Instance.RedPointManager;
        // The manager is shared, so earlier counts are cleared.
        redPoints.Clear();
        List<string> heard = new List<string>();
        redPoints.onRedPointUpdate = (tag, sum) => heard.Add(tag + ":" + sum);

        redPoints.UpdateUITag(5, 3, 2);
        redPoints.UpdateUITag(5, 7, 1);
        // A new count replaces the child's old one: 2+1=3, then 4+1=5.
        redPoints.UpdateUITag(5, 3, 4);

        Assert.Equal(new[] { "5:2", "5:3", "5:5" }, heard);
        Assert.Equal("3,7,", redPoints.GetAllRedPoint(5));
        Assert.Equal(4, redPoints.GetRedPoint(5, 3));
        // An unknown child or main tag reads 0, and an unknown main tag lists nothing.
        Assert.Equal(0, redPoints.GetRedPoint(5, 8));
        Assert.Equal(0, redPoints.GetRedPoint(6, 3));
        Assert.Equal(string.Empty, redPoints.GetAllRedPoint(6));
        // Unhooked so later updates don't write into this test's list.
        redPoints.onRedPointUpdate = null;
    }

    // A soul chart row places its node and its line; rows past the end change nothing.
    [Fact]
    public void SoulChartPlacesNodeAndLine()
    {
        UEImageBox line = new UEImageBox();
        UEFileNode node = new UEFileNode();
        SoulDraw.Instance.readData(1);

        SoulDraw.Instance.draw(line, node, 1);
        // Row 9 is past the end, so the values checked below are row 1's.
        SoulDraw.Instance.draw(line, node, 9);

        Assert.Equal(new Vector3(80, 0, 0), node.Transform.localPosition);
        Assert.Equal(new Vector3(120, 20, 0), line.Transform.localPosition);
        Assert.Equal(new Vector3(0.9f, 1, 0), line.Transform.localScale);
        Assert.Equal(30f, line.Transform.eulerAngles.z, 3);
    }
}
