/*
 * Builds and runs a login screen. It loads a GUI layout, wires up its buttons, shows the chosen
 * server's name with a state light, and reports the player's choices through two delegates. Create
 * runs OnInit, which loads the layout and caches its controls. setServerList must then supply a
 * list so a default server can be picked: the last login server, or else the first recommended
 * one. The start button and AutoSelectServer pass that server to EnterServer, gated by CanBT,
 * which is cleared after one send and set again by setServerList, setCan or opening the server
 * list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Setting;
using CommonUI.Data;
using CommonUI_Unity3D.Impl;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor;
using CommonUnity3D.UGUIEditor.UI;
using ResourceManager;
using UnityEngine.EventSystems;
public class EnterGameMenu
{
	public delegate void OnEnterServer(ServerInfo server);
	public delegate void OnOpenServerList(ServerList serverList);
	
	/// <summary>
	/// Receives the default server, which may be null, each time a start request passes the CanBT
	/// gate.
	/// </summary>
	public EnterGameMenu.OnEnterServer EnterServer;
	/// <summary>
	/// Receives the stored list, null if setServerList never got one; being unset also stops
	/// DoChangeAccount from doing its reset.
	/// </summary>
	public EnterGameMenu.OnOpenServerList OpenServerList;
	
	private ServerList mServerList = null;
	
	private ServerInfo mDefaultServer = null;
	
	public NewUGui mRoot;
	
	private bool isChangeAccount = false;
	
	private UETextButton serverBtn;

  private UEImageBox xz;
	
	private GameObject modelObj;
	
	private UETextButton startBtn;
	
	private UELabel lastServerName;
  private UELabel lb_sever;

  private UEImageBox ib_greenlight;
  private UEImageBox ib_redlight;
  private UEImageBox ib_yellowlight;
  private UEImageBox ib_graylight;
  private UEImageBox ib_nowState;

  private UETextButton tb_changeAccount;
  
  /// <summary>
  /// Starts true, so a start press before setServerList still calls EnterServer, with a null
  /// server.
  /// </summary>
  private bool CanBT = true;



	/// <summary>
	/// OnInit always returns true, so this yields the new menu unless initialization throws.
	/// </summary>
	public static EnterGameMenu Create()
	{
		EnterGameMenu ret = new EnterGameMenu();
	  if (ret != null && ret.OnInit()) {
			return ret;
		}
		return null;
	}
	
	/// <summary>
	/// A null list is ignored and leaves CanBT as it was. If neither lookup finds a server, the
	/// name label and state light keep their previous contents.
	/// </summary>
	public void setServerList(ServerList serverList)
	{
		if (serverList == null) {
			return;
		}
    CanBT = true;
    this.mServerList = serverList;
		this.mDefaultServer = serverList.GetLastLoginServer();
		if (this.mDefaultServer == null) {
			this.mDefaultServer = serverList.GetRecomServerOne();
		}
		
		if (this.mDefaultServer != null) {
			this.lastServerName.Text = this.mDefaultServer.ServerName;
			ShowStateIcon(this.mDefaultServer.ServerState);
		}
	}
	
	public void setCan(bool can)
	{
		this.CanBT = can;
	}

	public void setIsChangeAccount(bool ischange)
	{
		this.isChangeAccount = ischange;
		
	}
	
	public void setChangeAccountBut(bool show)
	{
	  this.tb_changeAccount.Visible = show;
	}
	
	protected bool OnInit()
	{
    this.mRoot = NewUGui.CreateCS("denglu_fox/login_denglu1.gui.xml", 1, UITAG.GetTag("GameUiEnterGameMenu"));
	  this.InitCompment();
		return true;
	}
	
	private void InitCompment()
	{  
	  // Points at the gray light first so setShow has a target before any server state was shown.
	  ib_nowState = (mRoot.GetUI("ib_graylight") as UEImageBox);
    var bt_changesever = mRoot.GetUI("bt_changesever") as UETextButton;
	  if(bt_changesever != null){
	   // This button goes straight to the LoginController on the scene object named LoginNode, not
	   // through OpenServerList.
	   bt_changesever.event_PointerClick = (DisplayNode sender, PointerEventData data) => {
          GameObject.Find("LoginNode").GetComponent<LoginController>().OnGameStart();
	      };
	  }
	
		UECanvas topCanvas = (UECanvas)mRoot.GetUI("bgcanvas");
		float saveWidth = topCanvas.Width;
		float saveHeight = topCanvas.Height;
		// Width decides only when the root is wider than 1136: a 1704x960 root gives 1704/1136 =
		// 1.5, while 1136x768 gives 768/640 = 1.2.
		float scaleValue = NewUGuiManger.Instance.NewRoot.width > 1136 ? NewUGuiManger.Instance.NewRoot.width/1136.0f : NewUGuiManger.Instance.NewRoot.height/640.0f;
    topCanvas.Scale = new Vector2(scaleValue,scaleValue);
    // Subtracts half the size the scale added from x and y, e.g. a 1136-wide canvas at scale 1.5
    // moves x by (1704-1136)/2 = 284.
    topCanvas.Position2D = new Vector2(topCanvas.Position2D.x - ((saveWidth*scaleValue-saveWidth)*0.5f),topCanvas.Position2D.y - (((saveHeight*scaleValue-saveHeight)*0.5f)));
		UEImageBox bgImage = mRoot.GetUI("bgimg") as UEImageBox; 
    // Uses a channel-specific background; if it cannot be created the layout's own image stays.
    UnityImage img = GameUtil.CreateUnityImage("loginbg_" + PublicConst.Channel, "/big_picture/", ".png");
    if(img != null)
    {
      bgImage.Layout = UILayout.CreateUILayoutImage(UILayoutStyle.IMAGE_STYLE_CENTER_TOP_2, img, 1, null);
    }

		this.startBtn = (mRoot.GetUI("bt_login") as UETextButton);
    this.startBtn.event_PointerClick = this.DoEnterServer;
    this.lb_sever = (mRoot.GetUI("lb_sever") as UELabel);
	  if (this.serverBtn == null)
		{
      this.serverBtn = (mRoot.GetUI("fwk") as UETextButton);
	    this.serverBtn.event_PointerClick = this.DoOpenServerList;
	  }
    this.ib_greenlight = (mRoot.GetUI("ib_greenlight") as UEImageBox);
    this.ib_redlight = (mRoot.GetUI("ib_redlight") as UEImageBox);
    this.ib_yellowlight = (mRoot.GetUI("ib_yellowlight") as UEImageBox);
    this.ib_graylight = (mRoot.GetUI("ib_graylight") as UEImageBox);
    // All four lights stay hidden until setServerList shows the one for the default server.
    this.ib_greenlight.Visible = false;
    this.ib_redlight.Visible = false;
    this.ib_yellowlight.Visible = false;
    this.ib_graylight.Visible = false;
		this.xz = (mRoot.GetUI("xz") as UEImageBox);
	  this.lastServerName = (mRoot.GetUI("lb_severname") as UELabel);

    var banben3 = (mRoot.GetUI("banben3") as UELabel);
    banben3.Text = StreamingGameConfig.Instance.GetConfigVaule(StreamingGameConfig.key_showVersion);

    UECanvas node = mRoot.GetUI("tsxz1") as UECanvas;
    NewUGuiManger.Instance.InitAnchorLayer(node, 4);
    // Anchors the node, then adds the manager's stage offsets so it follows the screen edge.
    node.Position2D = new Vector2(node.Position2D.x + NewUGuiManger.Instance.StageOffsetX, node.Position2D.y + NewUGuiManger.Instance.StageOffsetY);

			if (this.tb_changeAccount == null)
		{
			this.tb_changeAccount = (mRoot.GetUI("changeAccount") as UETextButton);
			this.tb_changeAccount.event_PointerClick = this.DoChangeAccount;
	    NewUGuiManger.Instance.InitAnchorLayer(tb_changeAccount, 1);
			// Initial visibility follows LoginController's isSwitchAccount flag.
			setChangeAccountBut(LoginController.Instance.isSwitchAccount);
		}

		this.loadModel();
	}
	
	/// <summary>
	/// For text `a\x_abcd12345678.txt` the last backslash part loses its extension, then the part
	/// after the first underscore yields Substring(4,8) = "12345678"; an empty name yields "1.0.0".
	/// </summary>
	private IEnumerator GetWWWTxt(string path,Action<string> act)
	{
	   WWW www = new WWW("file://"+path);
		 yield return www;
	     string[] arr1 = www.text.Split('\\');
	     string[] arr2 = arr1[arr1.Length-1].Split('.');
	     if(string.IsNullOrEmpty(arr2[0]))
	     {
	     	act("1.0.0");
		 }else{
	     	var arr3 = arr2[0].Split('_');
	     	var str = arr3[1];
	     	var str2 = str.Substring(4,8);
	     	act(str2);
	     	
		 }
	     www.Dispose();
			 www = null;
	}
	
	public void showVison()
	{
	  var banben4 = (mRoot.GetUI("banben4") as UELabel);
      banben4.Text = ProjectSetting.UPDATE_RES_VERSION;
	}
	
	/// <summary>
	/// 显示或隐藏主界面主要控件
	/// </summary>
	public void setShow(bool show)
	{
		// Exceptions while toggling are logged and not rethrown, so controls after the failing one
		// keep their state.
		try
		{
		this.startBtn.Visible = show;
		this.serverBtn.Visible = show;
		this.xz.Visible = show;
		this.lastServerName.Visible = show;
		// ib_nowState is whichever light ShowStateIcon last made visible.
		this.ib_nowState.Visible = show;
		
		if (show == true)
		{
		  showVison();
		}
		}
		catch(Exception e)
		{
		    Debugger.LogException(e);
		}
	}
	
	/// <summary>
	/// Same as setShow but leaves the start button untouched and has no exception guard.
	/// </summary>
	public void setShow2(bool show)
	{
		this.serverBtn.Visible = show;
		this.xz.Visible = show;
		this.lastServerName.Visible = show;
		this.ib_nowState.Visible = show;
		
		if (show == true)
		{
		  showVison();
		}
	}	
	
	public void SetLogo(bool show)
	{
       if(lb_sever != null)
       {
        lb_sever.Visible = show;
       }
	}
	
	/// <summary>
	/// Fallback for loadModel; if this bundle also fails nothing more is tried.
	/// </summary>
	private void loadDeflutModel()
	{
       if (this.modelObj != null)
		{
      ResourceMgr.Instance.CollectUnitInstance(this.modelObj);
      this.modelObj = null;
		}
		string path = "/res/effect/ui/ef_ui_logo.assetBundles";
    GameUtil.LoadAsset(path, delegate(GameObject gameobj, object datas, bool ok)
		{
			if (ok){
		    // The logo is parented to the lb_sever label at a fixed local offset and unit scale.
		    gameobj.transform.parent = lb_sever.Transform;
        gameobj.transform.localPosition =new Vector3(175,174,0);
        gameobj.transform.localScale =new Vector3(1,1,1);
        gameobj.transform.localRotation =new Quaternion(0,0,0,0);
        this.modelObj = gameobj;
		        // A loaded logo triggers LoginController.DoAction except in test-Android builds.
		        if (!ProjectSetting.IsTestAndroid)
				{
					LoginController.Instance.DoAction();
				}
		        mRoot.SetEffectLocalDepth(gameobj, 1);
				}
			}
		);		
	}
	
	private void loadModel()
	{
		// Returns any earlier logo instance to ResourceMgr so only one is attached.
		if (this.modelObj != null)
		{
          ResourceMgr.Instance.CollectUnitInstance(this.modelObj);
          this.modelObj = null;
		}
		string path = "/res/effect/ui/ef_ui_logo_"+ PublicConst.Channel + ".assetBundles";
	  
    GameUtil.LoadAsset(path, delegate(GameObject gameobj, object datas, bool ok)
		{
			if (ok){
		        gameobj.transform.parent = lb_sever.Transform;
                gameobj.transform.localPosition =new Vector3(175,174,0);
                gameobj.transform.localScale =new Vector3(1,1,1);
                gameobj.transform.localRotation =new Quaternion(0,0,0,0);
                this.modelObj = gameobj;
		        if (!ProjectSetting.IsTestAndroid)
				{
					LoginController.Instance.DoAction();
				}
		        mRoot.SetEffectLocalDepth(gameobj, 1);
				}else{
	               // A failed channel bundle falls back to the shared default logo.
	               loadDeflutModel();
		        }
			}
		);		
	}
	
	/// <summary>
	/// Unlike the reload path, this hands the instance to ResourceMgr for destruction.
	/// </summary>
	public void desStoryModle()
	{
    ResourceMgr.Instance.CollectUnitInstanceWithDestory(this.modelObj);
    this.modelObj = null;
	}
	
	/// <summary>
	/// States 0 to 3 map to gray, green, yellow, red; any other value hides all four and
	/// ib_nowState keeps its last light.
	/// </summary>
	void ShowStateIcon(int state)
	{
		SetVisibleUENode("ib_graylight", state == 0);
		SetVisibleUENode("ib_greenlight", state == 1);
		SetVisibleUENode("ib_yellowlight", state == 2);
		SetVisibleUENode("ib_redlight", state == 3);
	}
	
	void SetVisibleUENode(string name, bool show)
	{
		this.mRoot.GetUI(name).Visible = show;
		if (show == true)
		{
			ib_nowState = mRoot.GetUI(name) as UEImageBox;
		}
	}
	
	/// <summary>
	/// Without a default server outside test-Android builds this starts an SDK login, yet still
	/// sends EnterServer with null if CanBT allows.
	/// </summary>
	private void DoEnterServer(DisplayNode sender, PointerEventData eventData)
	{
    if (!ProjectSetting.IsTestAndroid&&mDefaultServer == null)
		{
			SdkController.Instance.Login();
		}
		if (this.CanBT && EnterServer != null)
		{
			EnterServer(mDefaultServer);
			CanBT = false;
		}
	}
	
	/// <summary>
	/// Same logic as the start button, for calls from code.
	/// </summary>
	public void AutoSelectServer()
	{
    if (!ProjectSetting.IsTestAndroid&&mDefaultServer == null)
		{
			SdkController.Instance.Login();
		}
		if (this.CanBT && EnterServer != null)
		{
			EnterServer(mDefaultServer);
			CanBT = false;
		}
	}
	
	private void DoOpenServerList(DisplayNode sender, PointerEventData eventData)
	{
		// Re-arms the start gate even when no OpenServerList handler is set.
		this.CanBT = true;
		if (this.OpenServerList != null)
		{
      this.setChangeAccountBut(false);
			this.setShow(false);
			this.OpenServerList(this.mServerList);
		}
	}
	
	private void DoChangeAccount(DisplayNode sender, PointerEventData eventData)
	{
		// Clearing the default makes the next start request begin an SDK login; CanBT stays false
		// until setServerList or setCan restores it.
		this.mDefaultServer = null;
		this.setChangeAccountBut(false);
		this.setChangeAccountBut(false);
		if (this.OpenServerList != null)
		{
		  this.setShow2(false);
	      LoginController.Instance.s2c_players=null;
		  CanBT = false;
          SdkController.Instance.SwitchAccount();
		}
	}
}
