using System.Linq;
using CommonUnity3D.UGUI;
using UnityEngine;
using Xunit;

/// <summary>The UI root on the first scene's "lua_UGUI": layers, screen fit, panel depths and caches.</summary>
public class UiManagerTests
{
    public UiManagerTests()
    {
        TestWorld.Fresh();
    }

    static int Depth(GameObject go)
    {
        return go.GetComponent<Canvas>().sortingOrder;
    }

    // HUD, UI and Tip layers in that order, a depth band each; the scene's loading and update
    // screens move onto the Tip layer.
    [Fact]
    public void RootHasThreeLayersAndTakesTheSceneScreens()
    {
        TestWorld.UiRoot();
        NewUGuiManger ui = NewUGuiManger.Instance;

        Assert.Equal(new[] { "mHUDLayer", "mUILayer", "mTipLayer" }, UIHost.Find("uiRoot").AllChildren.Select(n => n.Name));
        Assert.Equal(new[] { 1, 10001, 20001 }, new[] { ui.GetHUDLayer(), ui.GetUILayer(), ui.GetTipLayer() }.Select(n => Depth(n.UnityObject)));
        Assert.Equal(new[] { "WaterLoadingNode", "UpdateUI", "LoadingUI", "PopupCanvas", "Updatenotice" },
            Enumerable.Range(0, 5).Select(i => ui.GetTipLayer().Transform.GetChild(i).name));
        Assert.Equal(-1000, GameObject.Find("WaterLoadingNode").transform.localPosition.z);
    }

    // The 1136 x 640 design fits the screen by width on narrower screens, by height on wider
    // ones; the margin it leaves is the stage offset.
    [Theory]
    [InlineData(1136, 640, 1, 0, 0, 1136, 640)]
    [InlineData(2048, 1536, 0, 0, 106, 1136, 852)]
    [InlineData(2560, 1080, 1, 190.5f, 0, 1517, 640)]
    public void DesignFitsTheScreen(int width, int height, float match, float offsetX, float offsetY, float rootWidth, float rootHeight)
    {
        UnityHost.SetScreenSize(width, height);
        TestWorld.UiRoot();
        NewUGuiManger ui = NewUGuiManger.Instance;

        Assert.Equal(match, GameObject.Find("lua_UGUI").GetComponent<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight);
        Assert.Equal(offsetX, ui.StageOffsetX, 1);
        Assert.Equal(offsetY, ui.StageOffsetY, 1);
        Assert.Equal(rootWidth, ui.NewRoot.width, 1);
        Assert.Equal(rootHeight, ui.NewRoot.height, 1);
    }

    // UI-layer panels are stacked by order (10 apart, their mask just under), some by their
    // tag; depths relative to a panel add to its own, and 3D effects take it on their renderers.
    [Fact]
    public void PanelDepthsByOrderOrTag()
    {
        TestWorld.UiRoot();
        NewUGui first = NewUGui.CreateCS("common_fox/ui_alert.gui.xml", 1, 0);
        NewUGui second = NewUGui.CreateCS("common_fox/ui_alert.gui.xml", 1, 0);
        NewUGui map = NewUGui.CreateCS("common_fox/ui_alert.gui.xml", 0, UITAG.GetTag("GameUiMapUI"));
        NewUGui alert = NewUGui.CreateCS("common_fox/ui_alert.gui.xml", 0, UITAG.GetTag("GameUiAlertUI"));

        Assert.Equal(10001 + first.CountIndex * 10, Depth(first.mRoot.UnityObject));
        Assert.Equal(Depth(first.mRoot.UnityObject) + 10, Depth(second.mRoot.UnityObject));
        Assert.Equal(Depth(second.mRoot.UnityObject) - 1, Depth(second.GetMaskLayer()));
        Assert.Equal(10450, Depth(map.mRoot.UnityObject));
        Assert.Equal(20502, Depth(alert.mRoot.UnityObject));

        second.SetUILocalDepth(second.GetUI("bt_ok").UnityObject, 5);
        Assert.Equal(Depth(second.mRoot.UnityObject) + 5, Depth(second.GetUI("bt_ok").UnityObject));
        GameObject effect = new GameObject("effect");
        new GameObject("part", typeof(MeshRenderer)).transform.SetParent(effect.transform);
        effect.transform.SetParent(second.GetUI("lb_text").Transform);
        second.SetEffectLocalDepth(effect, 1);
        Assert.Equal(Depth(second.mRoot.UnityObject) + 1, effect.GetComponentInChildren<MeshRenderer>().sortingOrder);
        Assert.Null(effect.GetComponent<Canvas>());
        Assert.Equal(5, effect.transform.GetChild(0).gameObject.layer);
    }

    // A cached panel is made once for its tag; the scene change hides the cached panels. While a
    // UI-layer panel is shown, even the only one, the scene is masked.
    [Fact]
    public void CachedPanelIsMadeOnce()
    {
        TestWorld.UiRoot();
        int tag = UITAG.GetTag("GameUiTestPanel");
        NewUGui panel = NewUGui.CreateCS("common_fox/ui_alert.gui.xml", NewUGui.UILayer.UI, 0, tag, true);

        Assert.Same(panel, NewUGui.CreateCS("common_fox/ui_alert.gui.xml", NewUGui.UILayer.UI, 0, tag, true));
        Assert.Same(panel, NewUGuiManger.Instance.GetUiByTagId(tag));
        Assert.True(NewUGuiManger.Instance.IsUiLayerAllShow());
        NewUGuiManger.Instance.SetCacheVisible(false);
        Assert.False(UIHost.IsShown(panel));
        Assert.False(NewUGuiManger.Instance.IsUiLayerAllShow());
        panel.CloseAndDestroy();
        Assert.Null(NewUGuiManger.Instance.GetUiByTagId(tag));
        Assert.NotSame(panel, NewUGui.CreateCS("common_fox/ui_alert.gui.xml", NewUGui.UILayer.UI, 0, tag, true));
    }
}
