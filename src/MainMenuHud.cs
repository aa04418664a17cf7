using System;
using System.Collections.Generic;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor;
using CommonUnity3D.UGUIEditor.UI;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The city's main menu. The function buttons in "top" and "left" name their panel in their
/// userdata and open it when tapped; a button shows while its function is open (the server lists
/// the functions still locked and pushes the ones that open, each flown in for FLY_TIME seconds)
/// and carries the red point "hd" of its panel. "icons" holds timed icons (a copy of "icon" with
/// its time in "lb_time"), "bt_talk" talks to a near NPC and "lb_target" names the next function
/// to open.
/// </summary>
public class MainMenuHud
{
    private const string LAYOUT_PATH = "kung_fox/ui_zjm_menu.gui.xml";
    private const float FLY_TIME = 1.5f;

    private class IconTime
    {
        public UETextButton Icon;
        public UELabel Time;
        public float Seconds;
        public bool CountDown;
        public Action OnEnd;
    }

    private readonly NewUGui mRoot;
    private readonly UECanvas mTop;
    private readonly UECanvas mLeft;
    private readonly UETextButton mTalk;
    private readonly UECanvas mFly;
    private readonly UELabel mTarget;
    private readonly UETextButton mIconTemplate;
    private readonly Dictionary<int, UETextButton> mButtons = new Dictionary<int, UETextButton>();
    private readonly List<int> mLocked = new List<int>();
    private readonly Queue<int> mNewFuncs = new Queue<int>();
    private readonly Dictionary<int, IconTime> mIconTimes = new Dictionary<int, IconTime>();
    private float mFlyLeft;
    private float mLastTime = -1;

    /// <summary>True while a newly opened function flies in.</summary>
    public bool isFlyIcon { get; private set; }

    public MainMenuHud()
    {
        mRoot = NewUGui.CreateCS(LAYOUT_PATH, NewUGui.UILayer.HUD, 0, UITAG.GetTag("GameUiMainMenuHud"), true);
        mTop = mRoot.GetUI("top") as UECanvas;
        mLeft = mRoot.GetUI("left") as UECanvas;
        mTalk = mRoot.GetUI("bt_talk") as UETextButton;
        mFly = mRoot.GetUI("fly") as UECanvas;
        mTarget = mRoot.GetUI("lb_target") as UELabel;
        mIconTemplate = mRoot.GetUI("icon") as UETextButton;
        mIconTemplate.Visible = false;
        mButtons.Clear();
        AddButtons(mTop);
        AddButtons(mLeft);
        mTalk.event_PointerClick = delegate (DisplayNode sender, PointerEventData e)
        {
            GotoUI.GotoUiWithTag(UITAG.GetTag("GameUINpcTalk"));
        };
        DataMgr.Instance.RedPointManager.onRedPointUpdate -= OnRedPoint;
        DataMgr.Instance.RedPointManager.onRedPointUpdate += OnRedPoint;
        Clear();
        RefreshMenu(true);
        RefreshModuleTarget();
    }

    void AddButtons(UECanvas group)
    {
        foreach (DisplayNode node in group.AllChildren)
        {
            UETextButton button = node as UETextButton;
            if (button != null && !string.IsNullOrEmpty(button.UserData))
            {
                int tag = UITAG.GetTag(button.UserData);
                mButtons[tag] = button;
                button.event_PointerClick = delegate (DisplayNode sender, PointerEventData e)
                {
                    GotoUI.GotoUiWithTag(tag);
                };
            }
        }
    }

    public bool Visible
    {
        get { return mRoot.Visible; }
        set { mRoot.Visible = value; }
    }

    /// <summary>The functions the server lists as still locked.</summary>
    public void InitOpenFunc(List<pomelo.area.ModuleInfo> modules)
    {
        mLocked.Clear();
        mNewFuncs.Clear();
        foreach (pomelo.area.ModuleInfo module in modules)
        {
            mLocked.Add(module.id);
        }
        RefreshMenu(false);
        RefreshModuleTarget();
    }

    /// <summary>Functions that have just opened: each flies in, in turn.</summary>
    public void OpenFuncPush(List<pomelo.area.ModuleInfo> modules)
    {
        foreach (pomelo.area.ModuleInfo module in modules)
        {
            if (mLocked.Remove(module.id))
            {
                mNewFuncs.Enqueue(module.id);
            }
        }
        if (Visible)
        {
            openFunctionUI();
        }
    }

    public bool isOpenFunc(int tag)
    {
        return !mLocked.Contains(tag) && !mNewFuncs.Contains(tag);
    }

    /// <summary>Flies in the next newly opened function, if none is flying.</summary>
    public void openFunctionUI()
    {
        if (isFlyIcon || mNewFuncs.Count == 0)
        {
            return;
        }
        mNewFuncs.Dequeue();
        isFlyIcon = true;
        mFlyLeft = FLY_TIME;
        mFly.Visible = true;
    }

    public void Update(float dt)
    {
        if (!isFlyIcon)
        {
            return;
        }
        mFlyLeft -= dt;
        if (mFlyLeft <= 0)
        {
            isFlyIcon = false;
            mFly.Visible = false;
            RefreshMenu(false);
            RefreshModuleTarget();
            openFunctionUI();
        }
    }

    /// <summary>Shows the buttons of the open functions; with redPoint their red points are read
    /// again from the red-point counts.</summary>
    public void RefreshMenu(bool redPoint)
    {
        foreach (KeyValuePair<int, UETextButton> pair in mButtons)
        {
            pair.Value.Visible = isOpenFunc(pair.Key);
            if (redPoint)
            {
                UIRedPointManager points = DataMgr.Instance.RedPointManager;
                int num = 0;
                foreach (string child in points.GetAllRedPoint(pair.Key).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    num += points.GetRedPoint(pair.Key, int.Parse(child));
                }
                RedPoint(pair.Value).Visible = num > 0;
            }
        }
        CheckTopAndLeftPoint();
    }

    /// <summary>"lb_target" names the first locked function that has a button.</summary>
    public void RefreshModuleTarget()
    {
        foreach (int tag in mLocked)
        {
            UETextButton button;
            if (mButtons.TryGetValue(tag, out button))
            {
                mTarget.Text = button.Text;
                mTarget.Visible = true;
                return;
            }
        }
        mTarget.Visible = false;
    }

    UIComponent RedPoint(UETextButton button)
    {
        return button.FindChildByEditName("hd", false);
    }

    void OnRedPoint(int mainTag, int num)
    {
        UETextButton button;
        if (mButtons.TryGetValue(mainTag, out button) && !mRoot.IsDisposed)
        {
            RedPoint(button).Visible = num > 0;
            CheckTopAndLeftPoint();
        }
    }

    public void HideRedPoint(int mainTag)
    {
        UETextButton button;
        if (mButtons.TryGetValue(mainTag, out button))
        {
            RedPoint(button).Visible = false;
        }
    }

    /// <summary>The red points of the groups show while a shown button of theirs has one.</summary>
    public void CheckTopAndLeftPoint()
    {
        mRoot.GetUI("hd_top").Visible = HasRedPoint(mTop);
        mRoot.GetUI("hd_left").Visible = HasRedPoint(mLeft);
    }

    bool HasRedPoint(UECanvas group)
    {
        foreach (UETextButton button in mButtons.Values)
        {
            if (button.Parent == group && button.Visible && RedPoint(button).Visible)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>An icon for the panel of tag with a time: counting down from seconds (then onEnd
    /// runs and it goes), or up from it. Tapping it opens the panel.</summary>
    public void AddIconTime(int tag, int seconds, bool countDown, Action onEnd)
    {
        IconTime item;
        if (!mIconTimes.TryGetValue(tag, out item))
        {
            item = new IconTime();
            item.Icon = mIconTemplate.Clone() as UETextButton;
            item.Icon.Name = tag.ToString();
            item.Icon.event_PointerClick = delegate (DisplayNode sender, PointerEventData e)
            {
                GotoUI.GotoUiWithTag(tag);
            };
            item.Time = item.Icon.FindChildByEditName("lb_time", false) as UELabel;
            mIconTemplate.Parent.AddChild(item.Icon);
            mIconTimes.Add(tag, item);
        }
        item.Seconds = seconds;
        item.CountDown = countDown;
        item.OnEnd = onEnd;
        item.Time.Text = FormatTime(seconds);
    }

    public void RemoveIconTime(int tag)
    {
        IconTime item;
        if (mIconTimes.TryGetValue(tag, out item))
        {
            mIconTimes.Remove(tag);
            item.Icon.RemoveFromParent(true);
        }
    }

    /// <summary>Runs the icons' times on by the real time since the last call.</summary>
    public void UpdateTime()
    {
        float now = Time.realtimeSinceStartup;
        float dt = mLastTime < 0 ? 0 : now - mLastTime;
        mLastTime = now;
        foreach (KeyValuePair<int, IconTime> pair in new List<KeyValuePair<int, IconTime>>(mIconTimes))
        {
            IconTime item = pair.Value;
            item.Seconds += item.CountDown ? -dt : dt;
            if (item.CountDown && item.Seconds <= 0)
            {
                RemoveIconTime(pair.Key);
                if (item.OnEnd != null)
                {
                    item.OnEnd();
                }
                continue;
            }
            item.Time.Text = FormatTime(Mathf.CeilToInt(item.Seconds));
        }
    }

    static string FormatTime(int seconds)
    {
        int h = seconds / 3600;
        int m = seconds / 60 % 60;
        int s = seconds % 60;
        return h > 0 ? string.Format("{0:D2}:{1:D2}:{2:D2}", h, m, s) : string.Format("{0:D2}:{1:D2}", m, s);
    }

    public void ShowNPCTalkBtn(bool show)
    {
        mTalk.Visible = show;
    }

    /// <summary>Hides the talk button and ends a flight; what is still to fly waits.</summary>
    public void Clear()
    {
        ShowNPCTalkBtn(false);
        isFlyIcon = false;
        mFly.Visible = false;
    }

    public void Release()
    {
        DataMgr.Instance.RedPointManager.onRedPointUpdate -= OnRedPoint;
        foreach (int tag in new List<int>(mIconTimes.Keys))
        {
            RemoveIconTime(tag);
        }
        mRoot.CloseAndDestroy();
    }
}
