/*
 * Builds an activation-code dialog from a UI layout as soon as it is constructed, wires its close,
 * confirm and link-label handlers, and tears the view down through Dispose. ShowUI only stores the
 * login object, which later supplies the channel name for the verification request. Confirm sends
 * the typed code; a parsed status of 1 hands the login message to LoginController and closes the
 * dialog, and any other status shows the server's message as a notification.
 */
using System;

using CommonUnity3D.UGUIEditor.UI;
using CommonUnity3D.UGUI;
using UnityEngine;
using CommonUnity3D;
using UnityEngine.UI;

using TianyuCommon;
using CommonUI;
using CommonUI_Unity3D.Impl;
using CommonUI.Gemo;
using Pomelo.DotNetClient;
using CommonUI.Data;
using UnityEngine.EventSystems;
using CommonUnity3D.UGUIEditor;

public class ActivationCodeUI
{
	#region Constans
	/// <summary>
	/// Prefix added to the label text before it is opened as a web address.
	/// </summary>
	private const string HTTP = "http://";
	#endregion

	#region DataField
	public NewUGui mRoot;

	private UETextInput mTextInput;
	private UETextButton mBtnClose;
	private UETextButton mBtnConfirm;
	private UELabel mLabURL;

	private LoginMessage mLoginMessage;
	private SDK.SDKLoginResult mSDKLoginResult;
	#endregion

	#region Constructor
	public ActivationCodeUI()
	{
		Init();
	}
	#endregion

	#region interface
	private void Init()
	{
		mRoot = NewUGui.CreateCS("denglu_fox/ui_.jihuo.gui.xml", 1, UITAG.GetTag("GameUiActivationCodeUI"));
		InitCompment();
	}

	/// <summary>
	/// Set-only and routed by runtime type: a LoginMessage or an SDK login result goes to its own
	/// field, any other value is ignored and earlier values are kept.
	/// </summary>
	private object LoginObject
	{
		set
		{
			if (value is LoginMessage)
			{
				this.mLoginMessage = value as LoginMessage;
			}
			else if (value is SDK.SDKLoginResult)
			{
				this.mSDKLoginResult = value as SDK.SDKLoginResult;
			}
		}
	}

	private void InitCompment()
	{
		mTextInput = this.mRoot.GetUI("sj") as UETextInput;
		mBtnClose = this.mRoot.GetUI("bt_return") as UETextButton;
		mBtnConfirm = this.mRoot.GetUI("gb") as UETextButton;
		mLabURL = this.mRoot.GetUI("cxz2") as UELabel;

		if(mBtnClose != null)
		{
			mBtnClose.event_PointerClick	= OnClose_Click;
		}

		if(mBtnConfirm != null)
		{
			mBtnConfirm.event_PointerClick = OnConfirm_Click;
		}

		if(mTextInput != null)
		{
			// Limits typed codes to letters and digits.
			mTextInput.Input.contentType = InputField.ContentType.Alphanumeric;
		}

		if(mLabURL != null)
		{
			// The label is made enabled and interactive so that it receives click events at all.
			mLabURL.Enable = true;
			mLabURL.IsInteractive = true;
			mLabURL.event_PointerClick = OnURL_Click;
		}
	}

	public void ShowUI(object msg)
	{
		LoginObject = msg;
	}

	private void CloseUI()
	{
		this.Dispose();
	}

	/// <summary>
	/// 请求激活码
	/// </summary>
	/// <param name="cdkey"></param>
	private void RequestActivationCode(string cdkey)
	{
		// Non-OK transport results fall through with nothing shown and the dialog left open.
		DataMgr.Instance.LoginData.GetActivationCodeVerify(mLoginMessage.channelName, PublicConst.Appid, PublicConst.Channel, cdkey, result =>
		{
			if (result.Result == ResponseResult.OK)
			{
				LoginMessage msg = TianyuHttpMsgUtils.ParseJsonString<LoginMessage>(result.Content);
				if (msg.status == 1)
				{
					LoginController.Instance.OnActivationSuccess(msg);
					CloseUI();
				}
				else
				{
					GameAlertManager.Instance.ShowNotify(msg.message);
				}
			}
		});
	}

	private void OnClose_Click(DisplayNode sender, UnityEngine.EventSystems.PointerEventData e)
	{
		CloseUI();
		// After the dialog is destroyed, the entry screen's logo is shown again if that screen
		// exists.
		if(LoginController.Instance.enterGame != null)
		{
			LoginController.Instance.enterGame.SetLogo(true);
		}
	}

	private void OnURL_Click(DisplayNode sender, UnityEngine.EventSystems.PointerEventData e)
	{
		if (!string.IsNullOrEmpty(mLabURL.Text))
		{
			Debugger.Log("OpenURL " + mLabURL.Text);
			string tempUrl = mLabURL.Text;
			// A bare host name gets the prefix; text that already contains it anywhere is opened
			// unchanged.
			if (!tempUrl.Contains(HTTP))
			{
				tempUrl = HTTP + tempUrl;
			}
			Application.OpenURL(tempUrl);
		}
		else
		{
			Debugger.LogWarning("website is null.");
		}
	}

	/// <summary>
	/// 点击确定按钮
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
	private void OnConfirm_Click(DisplayNode sender, UnityEngine.EventSystems.PointerEventData e)
	{
		// An empty field sends no request.
		if(!string.IsNullOrEmpty(mTextInput.Input.Text))
		{
			this.RequestActivationCode(mTextInput.Input.Text);
		}
	}

	public void Dispose()
	{
		// The null check and reset make a second Dispose call do nothing.
		if (this.mRoot != null)
		{
			this.mRoot.CloseAndDestroy();
			this.mRoot = null;
		}
	}
	#endregion
}
