/*
 * Builds the account login panel from a GUI layout, fills the account and password fields from
 * PlayerPrefs, and sends register or login requests through DataMgr's LoginData. Create must be
 * used so that OnInit runs: it builds the UI, binds the buttons and attaches an HttpRequest
 * component to the LoginNode object. A successful registration goes straight on to DoLogin. A
 * login with status 1, or a later ActivationSuccess call, reaches LoginSuccessCB, which stores the
 * credentials in AccountData and requests the server list. It then merges each zone's role data
 * into that list, raises LoginSuccess and tears the panel down.
 */
using System;
using UnityEngine;
using System.Collections;
using TianyuNewNetClient;
using Pomelo.DotNetClient;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor;
using CommonUnity3D.UGUIEditor.UI;
using CommonUnity3D;
using CommonAI;
using Assets.Scripts.Setting;
using CommonUI;
using CommonUI.Data;
using CommonUI_Unity3D.Impl;
using CommonUI.Display.Text;
using UnityEngine.EventSystems;
public class LoginOfficial{
	public delegate void OnLoginSuccess(ServerList serverList);
	/// <summary>
	/// Receives the finished ServerList; if no handler is set, the server list is still fetched but
	/// the panel is never destroyed.
	/// </summary>
	public OnLoginSuccess LoginSuccess;
	
	public NewUGui mRoot;
	private HttpRequest mHttpRequest;
	private UETextInput mAccountInput;
	private UETextInput mPasswordInput;
	
	public LoginOfficial ()
	{
		
	}
	
	/// <summary>
	/// Returns the instance only when OnInit reports success, otherwise null.
	/// </summary>
	public static LoginOfficial Create()
	{
		LoginOfficial ins = new LoginOfficial ();
		if (ins != null && ins.OnInit ())
		{
			return ins;
		}
		return null;
	}
	
	protected bool OnInit()
	{
		mRoot = NewUGui.CreateCS ("denglu_fox/login.gui.xml", 1, UITAG.GetTag("GameUiLoginOfficial"));
		InitCompment ();
		InitHttp ();
		return true;
	}
	
	private void InitCompment()
	{
		//注册按钮
		UETextButton registerEC = mRoot.GetUI ("zhuce") as UETextButton;
		registerEC.event_PointerClick = OnRegisterBtnClick;

		//登陆按钮
		UETextButton loginEC = mRoot.GetUI ("denglu") as UETextButton;
		loginEC.event_PointerClick = OnLoginBtnClick;

		UEImageBox mask = (UEImageBox)mRoot.GetUI("img_mask");
		// The mask is stretched to the full node and later takes the channel background image as
		// its layout.
		NewUGuiManger.Instance.setFullNode(mask);
		//帐号输入框
		mAccountInput = mRoot.GetUI ("yonghumingshurukuang") as UETextInput;
		//密码输入框
		mPasswordInput = mRoot.GetUI("mimashurukuang") as UETextInput;
		// PlayerPrefs.GetString returns an empty string for a missing key, so the fields start
		// empty on first run.
		string acc = PlayerPrefs.GetString("QZLRaccount");
		string pas = PlayerPrefs.GetString("QZLRpassword");
		mAccountInput.Input.Text = acc;
		mPasswordInput.Input.Text = pas;
		mAccountInput.Input.contentType = UnityEngine.UI.InputField.ContentType.Alphanumeric;
		mPasswordInput.Input.contentType = UnityEngine.UI.InputField.ContentType.Password;
		// The background is looked up by channel number, e.g. channel 3 asks for "loginbg_3" with
		// ".png" under "/big_picture/"; the mask layout is replaced only if the image is found.
		var bgImage = GameUtil.CreateUnityImage("loginbg_" + PublicConst.Channel, "/big_picture/", ".png");
		if (bgImage!=null)
		{
			mask.Layout=UILayout.CreateUILayoutImage(UILayoutStyle.SCALE_TO_FIT, bgImage, 1, null);			
		}


	}
	
	private void InitHttp()
	{
		GameObject nLoginNode = GameObject.Find ("LoginNode");
		// If no object named LoginNode exists, Find returns null and AddComponent throws, so that
		// object must be in the scene first.
		mHttpRequest = nLoginNode.AddComponent<HttpRequest> ();
	}
	
	private void OnRegisterBtnClick(DisplayNode sender, UnityEngine.EventSystems.PointerEventData eventData)
	{
		DoRegister ();
	}
	
	private void OnLoginBtnClick(DisplayNode sender, UnityEngine.EventSystems.PointerEventData eventData)
	{
		DoLogin ();
	}
	
	private void DoRegister()
	{
		string account = mAccountInput.Text;
		string password = mPasswordInput.Text;
		int appid = PublicConst.Appid;
		int channel = PublicConst.Channel;
		int osType = PublicConst.OSType;
		int subChannel = 0;
		string uuid = PlatformMgr.PluginGetUUID();
		// The callback acts only on an OK result; any other result shows no message.
		DataMgr.Instance.LoginData.GetRegisterData (account, password, appid, channel, osType, subChannel, uuid,
		                              result => {
			if(result.Result == ResponseResult.OK)
			{
				RegisterMessage msg = TianyuHttpMsgUtils.ParseJsonString<RegisterMessage>(result.Content);
				if(msg.status == 1)
				{
					//自动登陆
					DoLogin();
				}
				else
				{
					//弹出提示信息
					GameAlertManager.Instance.ShowNotify (msg.message);
				}
			}
		});
	}
	
	public void DoLogin()
	{
		string account = mAccountInput.Input.Text;
		string password = mPasswordInput.Input.Text;
		int appid = PublicConst.Appid;
		int channel = PublicConst.Channel;
		int osType = PublicConst.OSType;
		int subChannel = 0;
		int logicVersion = PublicConst.LogicVersion;
		string uuid = PlatformMgr.PluginGetUUID();
		// Test Android builds send a fixed uuid instead of the device one.
		if(ProjectSetting.IsTestAndroid)
		{
			uuid = "00000000000E0";
		}
		// An ordinary login sends an empty activation code key and code string.
		string codeKey = string.Empty;
		string codeStr = string.Empty;
		DataMgr.Instance.LoginData.GetLoginData (account, password, appid, channel, osType, subChannel, logicVersion, uuid, codeKey, codeStr,
		                           result => {

			if(result.Result == ResponseResult.OK)
			{
				string jsonStr = result.Content;
				LoginMessage msg = TianyuHttpMsgUtils.ParseJsonString<LoginMessage>(jsonStr);
				if(msg.status == 1)
				{
					LoginSuccessCB(msg);
				}
				//显示激活码界面
				else if(msg.status == 208)
				{
					// Status 208 passes the whole message to the activation code UI, which is
					// expected to call back through ActivationSuccess.
					LoginController.Instance.openActivationCodeUI(msg);
				}
				else 
				{
					GameAlertManager.Instance.ShowNotify (msg.message);
				}
			}
		});
	}
	public void ActivationSuccess(LoginMessage msg)
	{
		LoginSuccessCB (msg);
	}
	protected virtual void LoginSuccessCB(LoginMessage msg)
	{
		int appid = PublicConst.Appid;
		int logicVersion = PublicConst.LogicVersion;

		// Only the account is kept for the next prefill; the saved password key is removed.
		PlayerPrefs.SetString ("QZLRaccount", mAccountInput.Text);
		PlayerPrefs.DeleteKey ("QZLRpassword");

		AccountData.Instance.Account = msg.channelName;
		AccountData.Instance.Uid = msg.username;
		AccountData.Instance.Password = mPasswordInput.Text;
		AccountData.Instance.Sign = msg.sign;
		// UInt64.Parse throws if the server's time field is not a plain unsigned number.
		AccountData.Instance.TimeStamp = UInt64.Parse(msg.time);
		AccountData.Instance.RefreshToken = msg.refreshToken;
		AccountData.Instance.RechargeToken = msg.rechargeToken;
		DataMgr.Instance.LoginData.GetSvrListData(msg.username.ToString(), appid, logicVersion,
				                       result => {
			if(result.Result == ResponseResult.OK)
			{
				SrvListMessage srvList = TianyuHttpMsgUtils.ParseJsonString<SrvListMessage>(result.Content);
				if(srvList.status == 1)
				{
					ServerList serverList = new ServerList(srvList.srvList);
					
					// rolebasic holds entries separated by '|', each "zoneId,base64Json"; e.g.
					// "3,A|7,B" gives zones 3 and 7, and empty segments such as one after a
					// trailing '|' are skipped.
					string[] serverInfo = srvList.rolebasic.Split('|');
					for(int i=0;i<serverInfo.Length;i++)
					{
						if(!string.IsNullOrEmpty(serverInfo[i]))
						{
							string[] oneServer = serverInfo[i].Split(',');
							byte[] bytes = Convert.FromBase64String(oneServer[1]);
							// The decoded JSON must be an object whose "loginInfo" array holds
							// objects with "id" and "count".
							string json = System.Text.Encoding.Default.GetString(bytes);
							Hashtable hash = (Hashtable)XUPorterJSON.MiniJSON.jsonDecode(json);
							if(hash!=null)
							{
								ArrayList loginInfos = (ArrayList)hash["loginInfo"];
								if(loginInfos!=null)
								{
									for(int j=0;j<loginInfos.Count;j++)
									{
										// Each loginInfo entry becomes its own ServerInfo tagged
										// with the zone prefix, so a zone with two entries adds
										// two servers.
										ServerInfo newServer = new ServerInfo(string.Empty);
										newServer.ZoneId = int.Parse(oneServer[0]);
										Hashtable oneServerAttrTable = loginInfos[j] as Hashtable;
										newServer.ServerId = int.Parse(oneServerAttrTable["id"].ToString());
										newServer.PlayrNum = int.Parse(oneServerAttrTable["count"].ToString());
										serverList.malreadyServerList.Add(newServer);
									}
								}
							}
						}
					}
					// OnDestory runs only after a handler has received the list.
					if(LoginSuccess != null)
					{
						LoginSuccess(serverList);
						OnDestory();
					}
				}
				else 
				{
					GameAlertManager.Instance.ShowNotify (srvList.message);
				}
			}
		});
	}
	/// <summary>
	/// Closes the UI, destroys the HttpRequest and clears LoginController's login reference.
	/// </summary>
	protected void OnDestory()
	{
		if(mRoot != null)
		{
			mRoot.CloseAndDestroy ();
		}
		if(mHttpRequest!=null)
		{
			mHttpRequest.Destroy ();
		}
		LoginController.Instance.login = null;
	}
}
