/*
 * Shows a queue status panel during login, built from a GUI layout and hidden until shown.
 * LoadBegin runs the setup: it loads the layout, looks up the two labels and close button, and
 * then hides the panel. setInfo fills the two labels, and setShow raises the panel and toggles it.
 * Both need LoadBegin to have run first. The close button drops the game socket connection and
 * hides the panel.
 */
using UnityEngine;
using TianyuNewNetClient;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor;
using CommonUnity3D.UGUIEditor.UI;
using CommonUnity3D;
using CommonAI;
using Assets.Scripts.Setting;
using CommonUI_Unity3D.Impl;
using CommonUI;
using CommonUI.Data;
using Pomelo.DotNetClient;
using Assets.Scripts.Game.GameMenu.Login;
public class LoginPaiDui:LoadingInterface
{
	public NewUGui mRoot;
	private UELabel rs;
	private UELabel sj;
	public LoginPaiDui()
	{

	}
	
	public static LoginPaiDui Create()
	{
		return new LoginPaiDui ();
	}
	
	protected bool OnInit()
	{
		mRoot = NewUGui.CreateCS ("denglu_fox/ui_.paidui.gui.xml", 1, UITAG.GetTag("GameUiLoginPaiDui"));
		InitCompment ();
		return true;
	}

	
	private void InitCompment()
	{
		// The negative z offset places the panel's root at -700 on the z axis.
		mRoot.mRoot.Transform.anchoredPosition3D = new Vector3 (0,0,-700);
		mRoot.mRoot.Enable = true;
		mRoot.mRoot.IsInteractive = true;

		rs = mRoot.GetUI ("rs") as UELabel;
		sj = mRoot.GetUI ("sj") as UELabel;
		UETextButton bt = mRoot.GetUI ("gb") as UETextButton;
		// Clicking the button disconnects first and then hides the panel, so the socket is closed
		// even though the panel stays loaded for later use.
		bt.event_PointerClick = (DisplayNode s, UnityEngine.EventSystems.PointerEventData s2) => 
		{
			TianyuNetManage.Instance.NetClient.GameSocket.disconnect ();
			setShow(false);
		};
	}
	public void setInfo(string str1, string str2)
	{
		rs.Text = str1;
		sj.Text = str2;
	}
	public void setShow(bool show)
	{
		// Moving the root to the last sibling puts it after its siblings each time, whether
		// showing or hiding.
		mRoot.mRoot.Transform.SetAsLastSibling();
		mRoot.mRoot.Visible = show;
	}
	public override void LoadBegin ()
	{
		OnInit ();
		setShow(false);
	}
}
