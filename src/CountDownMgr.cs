/*
 * Runs a countdown panel that ShowCountDown builds when none exists or the last one was disposed.
 * Its owner must call Update every frame with the elapsed seconds. The label shows the whole
 * seconds left, rounded up, and the panel hides when the time runs out or HideCountDown is called.
 */
using UnityEngine;
using CommonUnity3D.UGUIEditor.UI;

/// <summary>
/// A countdown over the scene (a script's "countdown" command): its text in "lb_text" and the whole
/// seconds left in "lb_time", hidden when the time is up.
/// </summary>
public class CountDownMgr
{
    private const string LAYOUT_PATH = "common_fox/ui_countdown.gui.xml";

    private static CountDownMgr mInstance;

    public static CountDownMgr Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new CountDownMgr();
            }
            return mInstance;
        }
    }

    private NewUGui mRoot;
    private UELabel mText;
    private UELabel mTime;
    private float mLeft;

    public void ShowCountDown(string text, int seconds)
    {
        if (mRoot == null || mRoot.IsDisposed)
        {
            mRoot = NewUGui.CreateCS(LAYOUT_PATH, NewUGui.UILayer.Tip, 0, UITAG.GetTag("GameUiCountDown"), false);
            mText = mRoot.GetUI("lb_text") as UELabel;
            mTime = mRoot.GetUI("lb_time") as UELabel;
        }
        mLeft = seconds;
        mText.Text = text;
        mTime.Text = seconds.ToString();
        // With zero or negative seconds the panel stays hidden and Update does nothing.
        mRoot.Visible = seconds > 0;
    }

    public void HideCountDown()
    {
        mLeft = 0;
        if (mRoot != null && !mRoot.IsDisposed)
        {
            mRoot.Visible = false;
        }
    }

    public void Update(float dt)
    {
        if (mLeft <= 0)
        {
            return;
        }
        if (mRoot == null || mRoot.IsDisposed)
        {
            // Once the panel is gone, the count stops so that later updates return at once.
            mLeft = 0;
            return;
        }
        mLeft -= dt;
        if (mLeft <= 0)
        {
            HideCountDown();
        }
        else
        {
            // Rounding up keeps the shown number above zero until the end: 2.3 seconds left shows
            // 3.
            mTime.Text = Mathf.CeilToInt(mLeft).ToString();
        }
    }

    public void Dispose()
    {
        if (mRoot != null)
        {
            mRoot.CloseAndDestroy();
            mRoot = null;
        }
        mLeft = 0;
    }
}
