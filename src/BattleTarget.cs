using CommonUnity3D.UGUIEditor.UI;
using UnityEngine;

/// <summary>
/// The target of a boss dungeon: shown when the battle starts, it times the fight; the win closes
/// it and gives the time used ("lb_time" shows it).
/// </summary>
public class BattleTarget
{
    private readonly NewUGui mRoot;
    private readonly UELabel mTime;
    private bool mShowing;
    private float mStartTime;

    public BattleTarget()
    {
        mRoot = NewUGui.CreateCS("kung_fox/ui_fuben_mubiao.gui.xml", NewUGui.UILayer.HUD, 0, UITAG.GetTag("GameUiBattleTarget"), true);
        mTime = mRoot.GetUI("lb_time") as UELabel;
        mRoot.Visible = false;
    }

    public void Show()
    {
        mShowing = true;
        mStartTime = Time.time;
        mTime.Text = string.Empty;
        mRoot.Visible = true;
    }

    /// <summary>Hides a shown target for a while (hide false shows it again).</summary>
    public void Hide(bool hide)
    {
        mRoot.Visible = mShowing && !hide;
    }

    public GateResultData DoWin()
    {
        GateResultData data = new GateResultData();
        data.UseTimeSec = mShowing ? Mathf.FloorToInt(Time.time - mStartTime) : 0;
        mTime.Text = data.UseTimeSec.ToString();
        mShowing = false;
        return data;
    }

    public void Clear()
    {
        mShowing = false;
        mRoot.Visible = false;
    }
}
