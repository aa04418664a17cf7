/*
 * Builds and runs the login server-selection screen. Create loads the GUI layout and clones hidden
 * template nodes into a zone column and a two-column server grid. The chosen server is reported
 * through the EnterServer delegate. mCurrentZone is the shared list behind the grid: zone clicks,
 * the last-login button and each periodic refresh replace it, then call RefreshServerList, which
 * rebuilds every server node from it. mNowZoneIndex records which view is shown. The owner must
 * call Update repeatedly so the list is re-requested over HTTP, and call OnDestory to tear down
 * the GUI and the HTTP component.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine;
using CommonAI;
using CommonUI.Data;
using CommonUI.Gemo;
using TianyuCommon;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor.UI;
using CommonUnity3D.UGUIAction;

	public class ServerListMenu	
	{
		public delegate void OnEnterServer(ServerInfo server);
        /// <summary>
        /// Invoked with the clicked server's entry; if nothing is subscribed, clicking a server
        /// does nothing.
        /// </summary>
        public OnEnterServer EnterServer;

        private Queue<DisplayNode> mZoneItemCache = new Queue<DisplayNode>();//区服列表按钮的对象池
        private Queue<DisplayNode> mServerItemCache = new Queue<DisplayNode>();//服务器列表节点的对象池

        private HttpRequest mHttpRequest;
        private ServerList mServerList;

        public NewUGui mRoot;
        private UETextButton mZoneItem ;
		private UECanvas mServerItem;

		/// <summary>
		/// Source list for the server grid. Server-button handlers look it up by UserTag when
		/// clicked, so the grid is rebuilt after each replacement.
		/// </summary>
		private	List<ServerInfo>mCurrentZone;//所选区服
		/// <summary>
		/// Counts Update calls, not seconds, and is reset to 0 after each request.
		/// </summary>
		private float mRefreshSrvListTimer;//刷新服务器列表计时器

		/// <summary>
		/// The toggle currently shown as checked, either a zone button or the last-login button; it
		/// is unchecked before another toggle takes its place.
		/// </summary>
		UEToggleButton last_bt;//上一个选中的区服
		/// <summary>
		/// Index of the zone shown in the grid, or -1 while DoEnterServer's logged-in server view
		/// is shown; RequestSvrList uses it to rebuild the same view.
		/// </summary>
		int mNowZoneIndex = 0;//当前区服列表
		public ServerListMenu(ServerList serverList)
		{
			this.mServerList = serverList;
		}

		/// <summary>
		/// Returns null only if OnInit fails, and OnInit as written always returns true.
		/// </summary>
		public static ServerListMenu Create( ServerList serverList)
		{
			ServerListMenu menu = new ServerListMenu (serverList);
			if (menu != null && menu.OnInit ()){
				return menu;
			}
			return null;
		}

		protected bool OnInit()
		{
            this.mRoot = NewUGui.CreateCS("denglu_fox/login_denglu2.gui.xml", NewUGui.UILayer.UI, UITAG.GetTag("GameUiServerListMenu"));
			this.InitCompment ();
			return true;
		}

		void InitCompment()
		{
			this.mRoot.mRoot.Transform.anchoredPosition3D = new Vector3 (0, 0, -700);
			//返回按钮响应
			UETextButton returnBtn = this.mRoot.GetUI ("bt_return") as UETextButton;
			if (returnBtn != null) {
				returnBtn.event_PointerClick = delegate(DisplayNode sender,PointerEventData data) {
					LoginController.Instance.closeServerListMenu();
				};
			}

			UECanvas detail = this.mRoot.GetUI ("pin") as UECanvas;
			if(detail != null)
			{
				detail.Size2D = new Vector2(9999,9999);
				detail.Enable = true;
				detail.IsInteractive = true;
				
				if (detail != null) {
					detail.event_PointerClick = delegate(DisplayNode sender,PointerEventData data) {
					};
				}
			}

			//分服节点模板设置
			this.mZoneItem = mRoot.GetUI("bt_qu") as UETextButton;
			// Both templates are hidden and only used as sources for Clone, so they never show up
			// in the lists themselves.
			this.mZoneItem.Visible = false;
			
			//服务器节点模板设置
			this.mServerItem = mRoot.GetUI("cvs_frame") as UECanvas;
			this.mServerItem.Visible = false;
			//默认列表为分服第一项的列表
			mCurrentZone = mServerList.GetServerListByZoneIndex(0);
			
			InitZoneList();
			InitDefaultServer();
			//刷新已登陆区服用户数量
			mCurrentZone = mServerList.GetServerListByZoneIndex(0);
			refreshAlerdey();
			//列表显示默认区服（第一区）的所有服务器
			RefreshServerList();
			// InitHttp needs a scene object named LoginNode, because GameObject.Find returns null
			// when no such object exists.
			InitHttp ();
		}
		
		void InitHttp()
		{
			GameObject node = GameObject.Find("LoginNode");
			mHttpRequest = node.AddComponent<HttpRequest>();
		}

		void SetLabelText(string name,string str)
		{
			UELabel LabelText = this.mRoot.GetUI(name) as UELabel;
			LabelText.Text = str;
		}

		void SetButtonText(string name,string str)
		{
			UETextButton button = this.mRoot.GetUI (name) as UETextButton;
			button.Text = str;
		}
		void SetVisibleUENode(string name,bool show)
		{
			this.mRoot.GetUI(name).Visible = show;
		}

		/// <summary>
		/// Falls back to the first recommended server when GetLastLoginServer returns null. The
		/// chosen server goes into the button's Tag, and a click on the button opens the logged-in
		/// server view through DoEnterServer.
		/// </summary>
		void InitDefaultServer()
		{
			//最近登陆
            ServerInfo lastlogin = mServerList.GetLastLoginServer();
            string str = ConfigMgr.Instance.TxtCfg.GetTextByKey(TextConfig.Type.LOGIN, "lastLoginSrv");

            if (lastlogin == null)//没有最近登陆显示为推荐
            {
                lastlogin = mServerList.GetRecomServerOne();
                str = ConfigMgr.Instance.TxtCfg.GetTextByKey(TextConfig.Type.LOGIN, "recommendSrv");
            }
			UEToggleButton button = this.mRoot.GetUI("bt_severname") as UEToggleButton;
			button.Tag = lastlogin;
			button.event_PointerClick = this.DoEnterServer;
		}
		
		//初始化分区列表
		void InitZoneList()
		{
			UEScrollPan ItemPan = this.mRoot.GetUI ("sp_qu") as UEScrollPan;
			if (ItemPan == null)
				return;
			////分区列表创建
			for (int i = 0; i < this.mServerList.mZoneIdList.Count; i++) {
				UEToggleButton Button = null;
				Button = this.mZoneItem.Clone() as UEToggleButton;
				// UserTag holds the zone index that the click handler passes to
				// GetServerListByZoneIndex.
				Button.UserTag = i;
				
                string str = ConfigMgr.Instance.TxtCfg.GetTextByKey(TextConfig.Type.LOGIN, "zoneName");
                str = string.Format(str, i * 12 + 1, (i + 1) * 12);

				//for test start
				Button.Text =this.mServerList.mZoneList[i][0].ZoneName;
		    	if (this.mServerList.mZoneList[i][0].ZoneName == string.Empty)
				{
		    		Button.Text = "missServer";
				}
				//for test end


				Button.Position2D = new Vector2 (0, i * Button.Size2D.y);

				if(i==0)//默认选中第一项
				{
					last_bt = Button;
					last_bt.IsChecked = true;
				}

				// Unchecks the previous toggle, checks this one, records its zone index, loads
				// that zone's servers and rebuilds the grid.
				Button.event_PointerClick = delegate(DisplayNode sender,PointerEventData data) {
					last_bt.IsChecked = false;
					(sender as UEToggleButton).IsChecked = true;
					int index = (sender as UEToggleButton).UserTag;
					this.mNowZoneIndex = index;
					mCurrentZone = this.mServerList.GetServerListByZoneIndex (index);
					RefreshServerList();
					last_bt = sender as UEToggleButton;
				};
				
				ItemPan.ContainerPanel.AddChild (Button);	
			}
		}
		//刷新已登陆区服服务器上的人数
		void refreshAlerdey()
		{
			
			// Copies PlayrNum from each malreadyServerList entry onto every mServerList entry with
			// the same ZoneId and ServerId; servers with no match keep their current count.
			for (int i = 0; i < this.mServerList.malreadyServerList.Count; i++) 
			{
				for (int j = 0; j < this.mServerList.mServerList.Count; j++) 
				{
					//two situation machain :the zone && server have the same id
					if(this.mServerList.malreadyServerList[i].ZoneId==this.mServerList.mServerList[j].ZoneId
					   && this.mServerList.malreadyServerList[i].ServerId==this.mServerList.mServerList[j].ServerId)
					{
					    this.mServerList.mServerList[j].PlayrNum = this.mServerList.malreadyServerList[i].PlayrNum;
					}
				}
			}
			
		}
		//显示列表中有人的区服
		void getAlerdeyPlayer()
		{
			List<ServerInfo> ownServers = new List<ServerInfo>();
			for (int i = 0; i < this.mServerList.malreadyServerList.Count; i++) {
				for (int j = 0; j < this.mServerList.mServerList.Count; j++) {
					//two situation machain :the zone && server have the same id
					if (this.mServerList.malreadyServerList [i].ZoneId == this.mServerList.mServerList [j].ZoneId
					    && this.mServerList.malreadyServerList [i].ServerId == this.mServerList.mServerList [j].ServerId) {
						this.mServerList.mServerList [j].PlayrNum = this.mServerList.malreadyServerList [i].PlayrNum;
						ownServers.Add (this.mServerList.mServerList [j]);
					}
				}
			}
			mCurrentZone = ownServers;
		}



		//刷新服务器列表
		void RefreshServerList()
		{
			UEScrollPan ItemPan = this.mRoot.GetUI ("sp_severs") as UEScrollPan;
			if (ItemPan == null || mCurrentZone == null)
			{
				return;
			}
			// The previous server nodes are removed first, so repeated refreshes do not stack
			// copies.
			ItemPan.ContainerPanel.RemoveAllChildren (true);
			
			for (int i = 0; i < mCurrentZone.Count; i++) {
				
				UECanvas Canvas = null;
				Canvas = this.mServerItem.Clone() as UECanvas;
				
				UETextButton Button = Canvas.FindChildByEditName ("bt_choosesever",true) as UETextButton;
				// The index into mCurrentZone that the click handler below reads back.
				Button.UserTag = i;

				UELabel ServerName = Canvas.FindChildByEditName("lb_severID",true) as UELabel;
				ServerName.Text = mCurrentZone[i].ServerName;

				UEImageBox recommend = Canvas.FindChildByEditName("ib_recommend",true) as UEImageBox;
				// An isRecommend of 1 shows ib_recommend and a ServerType of 1 shows
				// ib_recommend1; any other value hides them.
				if(mCurrentZone[i].isRecommend==1)
				{
					recommend.Visible = true;
				}else{
					recommend.Visible = false;
				}

				//recommend1
				UEImageBox recommend1 = Canvas.FindChildByEditName("ib_recommend1",true) as UEImageBox;
				
				if(mCurrentZone[i].ServerType==1)
				{
					recommend1.Visible = true;
				}else{
					recommend1.Visible = false;
				}
				
				
				///////////showState////////
				
				UEImageBox greenlight = Canvas.FindChildByEditName("ib_greenlight",true) as UEImageBox;
				UEImageBox redlight = Canvas.FindChildByEditName("ib_redlight",true) as UEImageBox;
				UEImageBox graylight = Canvas.FindChildByEditName("ib_graylight",true) as UEImageBox;
				UEImageBox yellowlight = Canvas.FindChildByEditName("ib_yellowlight",true) as UEImageBox;
				
				// State 1 shows the green light, 2 yellow, 3 red and ServerState.StopWork gray; a
				// state that matches none of these leaves all four lights hidden.
				greenlight.Visible = mCurrentZone[i].ServerState == 1;
				redlight.Visible = mCurrentZone[i].ServerState == 3;
				graylight.Visible = mCurrentZone[i].ServerState == (int)ServerState.StopWork;
				yellowlight.Visible = mCurrentZone[i].ServerState == 2;
				
				UEImageBox IB_people = Canvas.FindChildByEditName("ds1",true) as UEImageBox;
				UELabel people_number = Canvas.FindChildByEditName("ds2",true) as UELabel;
				IB_people.Visible = false;
				people_number.Visible = false;
				
				// The player-count badge appears only when PlayrNum is above zero; counts are
				// filled in by refreshAlerdey or getAlerdeyPlayer.
				if(mCurrentZone[i].PlayrNum>0)
				{
					people_number.Text = mCurrentZone[i].PlayrNum.ToString();
					IB_people.Visible = true;
					people_number.Visible = true;
				}



				Button.event_PointerClick =delegate(DisplayNode sender,PointerEventData data){
					ServerInfo server = mCurrentZone[sender.UserTag];
					if (EnterServer != null) {
						EnterServer(server);

					}
				};


				// Two-column layout: even indices go left and odd indices go right, with the row
				// taken from i/2 by integer division. With 200 by 80 nodes, i = 3 lands at (200,
				// 80) and i = 4 at (0, 160).
				if (i % 2 == 1) {
					Canvas.Position2D = new Vector2 (Canvas.Size2D.x, i/2 * Canvas.Size2D.y);
				} else {
					Canvas.Position2D = new Vector2 (0, i/2 * Canvas.Size2D.y);
				}
				ItemPan.ContainerPanel.AddChild (Canvas);
			}
			
		}
		
        //选择服务器
        void DoEnterServer(DisplayNode sender, PointerEventData eventData)
		{
			// Unchecks the zone toggle, makes the clicked last-login button the checked one, marks
			// the view with -1 and shows the servers found by getAlerdeyPlayer.
			if(last_bt!=null)
				last_bt.IsChecked = false;

			last_bt = sender as UEToggleButton;
			mNowZoneIndex = -1;
			getAlerdeyPlayer();
			RefreshServerList ();
		}
		
		
		//功能: 刷新区服列表
		void RequestSvrList()
		{
			string uid = AccountData.Instance.Uid.ToString();
			int appId = PublicConst.Appid;
			int clientVersion = PublicConst.LogicVersion;
			
			// Only an OK response with status 1 changes the lists: any other status shows the
			// returned message, and any other result is ignored. After RefreshSrvList, the view
			// named by mNowZoneIndex is rebuilt. For -1 that is the logged-in list; otherwise
			// player counts are copied again and that zone's list is reloaded.
			DataMgr.Instance.LoginData.GetSvrListData(uid, appId, clientVersion, delegate(HttpRequest.ResponseData data) {
				if (data.Result == ResponseResult.OK) {
					TianyuNewNetClient.SrvListMessage msg = TianyuHttpMsgUtils.ParseJsonString<TianyuNewNetClient.SrvListMessage>(data.Content);
					if (msg.status == 1) {
						mServerList.RefreshSrvList(msg.srvList);
						if(mNowZoneIndex==-1) //-1表示当前显示的是已登录的服务器
						{
							getAlerdeyPlayer();
							RefreshServerList();
						}else{
							refreshAlerdey();
							mCurrentZone = mServerList.GetServerListByZoneIndex (mNowZoneIndex);
							RefreshServerList ();
						}
					} else {
						GameAlertManager.Instance.ShowNotify(msg.message);
					}
				}
			});
		}
		
		public void Update()
        {
            mRefreshSrvListTimer++;

			// The test is strictly greater than 200, so a request fires on the 201st call after
			// each reset.
			if (mRefreshSrvListTimer > 200)
			{
				mRefreshSrvListTimer = 0;
				RequestSvrList();
			}
        }
		//区服列表界面关闭
		public void OnDestory()
		{
			// Closes the GUI, then destroys the HttpRequest component added in InitHttp if there
			// is one.
			this.mRoot.CloseAndDestroy ();

            if (mHttpRequest != null)
            {
                mHttpRequest.Destroy();
            }
		}
	}
