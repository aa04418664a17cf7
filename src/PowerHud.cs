using CommonUnity3D.UGUI;
using UnityEngine.EventSystems;

/// <summary>
/// The dark cover of the power-saving mode, over everything (the Tip layer, depth 2000): hidden
/// until power saving shows it; a tap on it wakes the screen.
/// </summary>
public class PowerHud
{
    private readonly NewUGui mRoot;

    public PowerHud()
    {
        mRoot = NewUGui.CreateCS("kung_fox/ui_shengdian.gui.xml", NewUGui.UILayer.Tip, 0, UITAG.GetTag("GameUIPowerHud"), true);
        mRoot.mRoot.IsInteractive = true;
        mRoot.mRoot.event_PointerClick = delegate (DisplayNode sender, PointerEventData e)
        {
            Visible = false;
        };
        mRoot.Visible = false;
    }

    public bool Visible
    {
        get { return mRoot.Visible; }
        set { mRoot.Visible = value; }
    }
}
