	
	/*
	 * Shows the title cover screen with a blinking tap-to-enter label and a background chosen by
	 * channel. A tap anywhere calls the GameStart delegate and then closes the screen. The label
	 * blinks because callback and callback2 each queue a 1.5-second fade toward the other's target
	 * alpha when they finish, so the loop runs until the GUI is destroyed.
	 */
	using UnityEngine.EventSystems;
	using UnityEngine;
	using CommonAI;
	using CommonUI.Data;
	using CommonUI.Gemo;
	using CommonUI_Unity3D.Impl;
	using TianyuCommon;
	using CommonUnity3D.UGUI;
	using CommonUnity3D.UGUIEditor.UI;
	using CommonUnity3D.UGUIAction;

	public class  Titlemenu
	{
		
        public delegate void OnGameStart();
        public OnGameStart GameStart;

        private NewUGui mRoot;
		private UELabel mEnterLabel;

		public static Titlemenu Create()
		{
			Titlemenu menu = new Titlemenu();
			if (menu != null && menu.OnInit())
				return menu;
			return null;
		}

		protected bool OnInit()
		{
            this.mRoot = NewUGui.CreateCS("denglu_fox/login_cover.gui.xml", NewUGui.UILayer.UI, UITAG.GetTag("GameUiTitlemenu"));
			this.InitCompment();
			return true;
		}

		void InitCompment()
		{
			// A transparent 9999 by 9999 canvas under the root receives taps across the whole
			// screen and routes them to DoGameStart.
			UECanvas quyu = new UECanvas();
			quyu.Enable = true;
			quyu.IsInteractive = true;
			quyu.Position2D = new Vector2 (0, 0);
			quyu.Size2D = new Vector2 (9999,9999);
			quyu.Layout = CommonUnity3D.UGUIEditor.UILayout.CreateUILayoutColor (Color.clear, Color.clear);
			
			mRoot.mRoot.AddChild(quyu);
			quyu.event_PointerClick = this.DoGameStart;
			mEnterLabel = this.mRoot.GetUI ("lb_dianjijinru") as UELabel;
		
			FadeAction fadeAction = new FadeAction();
			fadeAction.Duration = 1.5f;
			fadeAction.TargetAlpha = 0f;
			fadeAction.ActionFinishCallBack = callback;

			mEnterLabel.AddAction(fadeAction);

			UEImageBox bg = (UEImageBox)this.mRoot.GetUI("bg");
			NewUGuiManger.Instance.setFullNode(bg);
			//get the right picture through the channel
			// The background image name depends on the channel. If no image loads, the layout from
			// the GUI file stays.
			UnityImage img = GameUtil.CreateUnityImage("loginbg_" + PublicConst.Channel, "/big_picture/", ".png");
			if (img != null)
			{
				bg.Layout = CommonUnity3D.UGUIEditor.UILayout.CreateUILayoutImage(UILayoutStyle.IMAGE_STYLE_BACK_TOP, img, 1, null);
			}
		}
		
		/// <summary>
		/// Fades the label back to full alpha and hands over to callback2, which fades it out and
		/// hands back here.
		/// </summary>
		public void callback(IActionCompment sender){
			
			FadeAction fadeAction = new FadeAction();
			
			fadeAction.Duration = 1.5f;
			
			fadeAction.TargetAlpha = 1f;
			
			fadeAction.ActionFinishCallBack = callback2;

			mEnterLabel.AddAction(fadeAction);
		}
		public void callback2(IActionCompment sender){
			
			FadeAction fadeAction = new FadeAction();
			
			fadeAction.Duration = 1.5f;
			
			fadeAction.TargetAlpha = 0f;
			
			fadeAction.ActionFinishCallBack = callback;

			mEnterLabel.AddAction(fadeAction);
		}


		public void DoGameStart(DisplayNode sender, PointerEventData eventData)
		{
			// With no GameStart subscriber the tap does nothing and the cover stays open;
			// otherwise the screen closes after the handler returns.
			if (GameStart != null) {
				GameStart();

				mRoot.CloseAndDestroy();
			}
		}
	}
