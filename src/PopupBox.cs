using System;
using System.Collections.Generic;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor.UI;
using UnityEngine;

/// <summary>
/// Popup messages over every other panel: a text with an OK button (alert) or OK and Cancel
/// (confirm). A button closes its popup, then runs its action. Several popups stack, the newest
/// on top.
/// </summary>
public class PopupBox
{
    private const string LAYOUT_PATH = "common_fox/ui_alert.gui.xml";

    private static PopupBox mInstance;

    public static PopupBox Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new PopupBox();
            }
            return mInstance;
        }
    }

    /// <summary>One open popup: its panel ("lb_text", "bt_ok", "bt_cancel") and actions.</summary>
    public class PopupAlert
    {
        public NewUGui mRoot;
        public readonly bool IsUpdate;
        private readonly Action mOk;
        private readonly Action mCancel;

        internal PopupAlert(string text, Action ok, Action cancel, bool confirm, bool isUpdate, TextAnchor anchor, string okText, string cancelText)
        {
            mOk = ok;
            mCancel = cancel;
            IsUpdate = isUpdate;
            mRoot = NewUGui.CreateCS(LAYOUT_PATH, NewUGui.UILayer.Tip, 0, UITAG.GetTag("GameUiAlertUI"), false);
            // The full-screen root takes the touches meant for what lies behind.
            mRoot.mRoot.IsInteractive = true;
            UELabel label = mRoot.GetUI("lb_text") as UELabel;
            label.Text = text;
            label.EditTextAnchor = anchor == TextAnchor.MiddleCenter ? CommonUI.Data.TextAnchor.MIDDLE_CENTER : CommonUI.Data.TextAnchor.C_T;
            UETextButton okButton = mRoot.GetUI("bt_ok") as UETextButton;
            UETextButton cancelButton = mRoot.GetUI("bt_cancel") as UETextButton;
            if (!string.IsNullOrEmpty(okText))
            {
                okButton.Text = okText;
            }
            if (!string.IsNullOrEmpty(cancelText))
            {
                cancelButton.Text = cancelText;
            }
            cancelButton.Visible = confirm;
            okButton.event_PointerClick = delegate (DisplayNode sender, UnityEngine.EventSystems.PointerEventData e)
            {
                Answer(mOk);
            };
            cancelButton.event_PointerClick = delegate (DisplayNode sender, UnityEngine.EventSystems.PointerEventData e)
            {
                Answer(mCancel);
            };
            mRoot.Transform.SetAsLastSibling();
        }

        void Answer(Action action)
        {
            Instance.Close(this);
            if (action != null)
            {
                action();
            }
        }
    }

    private readonly List<PopupAlert> mAlerts = new List<PopupAlert>();

    public bool IsShow
    {
        get { return mAlerts.Count > 0; }
    }

    /// <summary>A text with one button; buttonText replaces its label when given.</summary>
    public void ShowAlert(string text, Action ok, TextAnchor anchor = TextAnchor.MiddleCenter, string buttonText = null)
    {
        mAlerts.Add(new PopupAlert(text, ok, null, false, false, anchor, buttonText, null));
    }

    public void ShowConfirmAlert(string text, Action ok, Action cancel, TextAnchor anchor = TextAnchor.MiddleCenter, string okText = null, string cancelText = null)
    {
        mAlerts.Add(new PopupAlert(text, ok, cancel, true, false, anchor, okText, cancelText));
    }

    /// <summary>A confirm about downloading resources; it stays when the popups of a finished
    /// scene load are put away (Hide(false)).</summary>
    public void ShowUpdateConfirm(string text, Action ok, Action cancel, TextAnchor anchor = TextAnchor.MiddleCenter)
    {
        mAlerts.Add(new PopupAlert(text, ok, cancel, true, true, anchor, null, null));
    }

    /// <summary>A note for the content designers (a script that failed), with a plain OK.</summary>
    public void ShowCehuaAlert(string text)
    {
        ShowAlert(text, null);
    }

    /// <summary>Closes the popups without running their actions: all of them, or with all false
    /// all but the download confirms.</summary>
    public void Hide(bool all)
    {
        foreach (PopupAlert alert in mAlerts.ToArray())
        {
            if (all || !alert.IsUpdate)
            {
                Close(alert);
            }
        }
    }

    /// <summary>Closes the newest popup without running its actions (the back key).</summary>
    public void close()
    {
        if (mAlerts.Count > 0)
        {
            Close(mAlerts[mAlerts.Count - 1]);
        }
    }

    void Close(PopupAlert alert)
    {
        if (mAlerts.Remove(alert))
        {
            alert.mRoot.CloseAndDestroy();
        }
    }
}
