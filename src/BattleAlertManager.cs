using System.Collections.Generic;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIAction;
using CommonUnity3D.UGUIEditor.UI;
using UnityEngine;

/// <summary>
/// The battle's alerts (sent by the zone): each shows on its line (index 0 the top one) in the
/// upper middle of the screen for SHOW_TIME seconds, then fades out; a new alert on a line takes
/// its place. While not enabled (the scene is loading) alerts wait, and show once it is.
/// </summary>
public class BattleAlertManager
{
    private const float SHOW_TIME = 3f;
    private const float FADE_TIME = 0.5f;
    private const float TOP = 120f;
    private const float LINE_HEIGHT = 36f;
    private const int FONT_SIZE = 24;

    private static BattleAlertManager mInstance;

    public static BattleAlertManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new BattleAlertManager();
            }
            return mInstance;
        }
    }

    private DisplayNode mRoot;
    private readonly Dictionary<int, TYLabel> mLines = new Dictionary<int, TYLabel>();
    private readonly List<KeyValuePair<string, int>> mWaiting = new List<KeyValuePair<string, int>>();
    private bool mEnable = true;

    public bool Enable
    {
        get { return mEnable; }
        set
        {
            mEnable = value;
            if (value)
            {
                foreach (KeyValuePair<string, int> alert in mWaiting.ToArray())
                {
                    ShowLine(alert.Key, alert.Value);
                }
                mWaiting.Clear();
            }
        }
    }

    public void Show(string message, int index)
    {
        if (string.IsNullOrEmpty(message))
        {
            return;
        }
        if (mEnable)
        {
            ShowLine(message, index);
        }
        else
        {
            mWaiting.Add(new KeyValuePair<string, int>(message, index));
        }
    }

    private void ShowLine(string message, int index)
    {
        if (mRoot == null || mRoot.IsDisposed)
        {
            mRoot = new DisplayNode("BattleAlert");
            mRoot.Bounds2D = new Rect(0, 0, NewUGuiManger.Instance.ScreenWidth, NewUGuiManger.Instance.ScreenHeight);
            NewUGuiManger.Instance.GetTipLayer().AddChild(mRoot);
            mLines.Clear();
        }
        TYLabel old;
        if (mLines.TryGetValue(index, out old))
        {
            old.RemoveFromParent(true);
        }
        TYLabel label = new TYLabel(message);
        label.Name = "alert" + index;
        label.FontSize = FONT_SIZE;
        label.TextGraphics.Anchor = CommonUI.Data.TextAnchor.MiddleCenter;
        label.Bounds2D = new Rect(0, TOP + index * LINE_HEIGHT, mRoot.Width, LINE_HEIGHT);
        mRoot.AddChild(label);
        mLines[index] = label;
        label.AddAction(new DelayAction
        {
            Duration = SHOW_TIME,
            ActionFinishCallBack = shown => label.AddAction(new FadeAction
            {
                Duration = FADE_TIME,
                TargetAlpha = 0,
                ActionFinishCallBack = faded => Remove(index, label),
            }),
        });
    }

    private void Remove(int index, TYLabel label)
    {
        TYLabel shown;
        if (mLines.TryGetValue(index, out shown) && shown == label)
        {
            mLines.Remove(index);
        }
        label.RemoveFromParent(true);
    }

    /// <summary>Takes the alerts away (the battle is over or left); the next use starts afresh.</summary>
    public void Dispose()
    {
        mWaiting.Clear();
        mLines.Clear();
        if (mRoot != null)
        {
            mRoot.RemoveFromParent(true);
            mRoot = null;
        }
        if (mInstance == this)
        {
            mInstance = null;
        }
    }
}
