using System;
using UnityEngine;

/// <summary>
/// The notice the player must accept before the update starts. It is on when the ShitNotice word
/// table says OPEN=1; its text is that table's CONTENT.
/// </summary>
public class ShitNotice
{
    private static ShitNotice mInstance;

    public static ShitNotice Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new ShitNotice();
            }
            return mInstance;
        }
    }

    public bool IsOpen
    {
        get { return ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.ShitNotice, "OPEN") == "1"; }
    }

    /// <summary>Shows content with accept and decline; the matching action runs on the answer.</summary>
    public void Show(string content, Action onAccept, Action onDecline)
    {
        PopupBox.Instance.ShowConfirmAlert(content, () =>
        {
            if (onAccept != null)
            {
                onAccept();
            }
        }, () =>
        {
            if (onDecline != null)
            {
                onDecline();
            }
        }, TextAnchor.MiddleCenter);
    }
}
