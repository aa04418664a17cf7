using System;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor.UI;

/// <summary>
/// The game's waiting indicator and notices: ShowLoading shows the turning "quan" (with the dark
/// "mask" when asked) and blocks touches until it is hidden or its time runs out; ShowNotify shows
/// a message in "lb_notify" for NOTIFY_TIME seconds, or until tapped.
/// </summary>
public class GameAlertManager
{
    private const string LAYOUT_PATH = "common_fox/ui_gamealert.gui.xml";
    private const float NOTIFY_TIME = 3f;
    private const float TURN_SPEED = 360f;

    private static GameAlertManager mInstance;

    public static GameAlertManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new GameAlertManager();
            }
            return mInstance;
        }
    }

    private NewUGui mRoot;
    private UECanvas mLoading;
    private UECanvas mMask;
    private UEImageBox mTurn;
    private UECanvas mNotify;
    private UELabel mNotifyText;

    private bool mIsLoading;
    private float mLoadingTime;
    private float mTimeOut;
    private Action mOnTimeOut;
    private float mNotifyLeft;

    NewUGui Root
    {
        get
        {
            if (mRoot == null || mRoot.IsDisposed)
            {
                mRoot = NewUGui.CreateCS(LAYOUT_PATH, NewUGui.UILayer.Tip, 0, UITAG.GetTag("GameUiGameAlert"), false);
                mLoading = mRoot.GetUI("loading") as UECanvas;
                mLoading.IsInteractive = true;
                mMask = mRoot.GetUI("mask") as UECanvas;
                mTurn = mRoot.GetUI("quan") as UEImageBox;
                mNotify = mRoot.GetUI("notify") as UECanvas;
                mNotify.IsInteractive = true;
                mNotify.event_PointerClick = delegate (DisplayNode sender, UnityEngine.EventSystems.PointerEventData e)
                {
                    HideNotify();
                };
                mNotifyText = mRoot.GetUI("lb_notify") as UELabel;
                mLoading.Visible = false;
                mNotify.Visible = false;
            }
            return mRoot;
        }
    }

    /// <summary>
    /// Shows or hides the waiting indicator. mask darkens the screen behind it; after timeOut
    /// seconds (0: never) it hides itself and runs onTimeOut.
    /// </summary>
    public void ShowLoading(bool show, bool mask = false, float timeOut = 0f, Action onTimeOut = null)
    {
        if (!show && mRoot == null)
        {
            return;
        }
        Root.Transform.SetAsLastSibling();
        mIsLoading = show;
        mLoading.Visible = show;
        mMask.Visible = mask;
        mLoadingTime = 0;
        mTimeOut = show ? timeOut : 0;
        mOnTimeOut = show ? onTimeOut : null;
    }

    public void ShowNotify(string text)
    {
        Root.Transform.SetAsLastSibling();
        mNotifyText.Text = text;
        mNotify.Visible = true;
        mNotifyLeft = NOTIFY_TIME;
    }

    /// <summary>Turns the indicator, runs out its time and the notice's.</summary>
    public void Update(float dt)
    {
        if (mIsLoading)
        {
            mLoadingTime += dt;
            mTurn.Transform.Rotate(new UnityEngine.Vector3(0, 0, -TURN_SPEED * dt));
            if (mTimeOut > 0 && mLoadingTime >= mTimeOut)
            {
                Action onTimeOut = mOnTimeOut;
                ShowLoading(false);
                if (onTimeOut != null)
                {
                    onTimeOut();
                }
            }
        }
        if (mNotifyLeft > 0)
        {
            mNotifyLeft -= dt;
            if (mNotifyLeft <= 0)
            {
                HideNotify();
            }
        }
    }

    void HideNotify()
    {
        mNotifyLeft = 0;
        mNotify.Visible = false;
    }

    /// <summary>Hides the indicator and the notice.</summary>
    public void Clear()
    {
        if (mRoot == null || mRoot.IsDisposed)
        {
            return;
        }
        ShowLoading(false);
        HideNotify();
    }

    /// <summary>Drops the panel; the next use makes a new one.</summary>
    public void Dispose()
    {
        if (mRoot != null)
        {
            mRoot.CloseAndDestroy();
            mRoot = null;
        }
        mIsLoading = false;
        mOnTimeOut = null;
        mNotifyLeft = 0;
    }
}
