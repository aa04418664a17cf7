/*
 * Shows a user agreement on first run and starts the SDK login once it is accepted. The
 * constructor reads the agreement_already preference: a value of 0, which is also the default when
 * the key is unset, shows the screen. Any other value logs in directly, unless
 * LoginController.isSwitchOut is set. The confirm button stays gray and disabled until both
 * toggles are checked, and accepting writes 1 so later runs skip the screen.
 */
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor;
using CommonUnity3D.UGUIEditor.UI;
using UnityEngine;
using UnityEngine.EventSystems;


public class UserAgreement_korea
{
    private NewUGui mRoot;
    private UETextButton mConfirm;
    private UEToggleButton mTogBut;
    private UEToggleButton mTogBut_2;

	public UserAgreement_korea()
    {
        if (checkIsNewUser())
        {
            Init();
        }
        else
        {
            if (!LoginController.isSwitchOut)
            {
                Debug.LogError("now to login..............");
                LoginController.isSwitchOut = false;
                SdkController.Instance.Login();
            }
        }
    }

    private bool checkIsNewUser()
    {
        int nowPlayerAgreement = PlayerPrefs.GetInt("agreement_already", 0);

        if (nowPlayerAgreement == 0)
        {
            return true;
        }
        return false;
    }

    private void Init()
    {
        mRoot = NewUGui.CreateCS("denglu_fox/ui_yonghuxieyi.gui.xml", NewUGui.UILayer.UI, 0, UITAG.GetTag("GameUiUserAgreement"), false);
        InitCompmont();
    }

    private void InitCompmont()
    {
		// The root is made interactive with a transparent layout and an empty click handler, so
		// clicks on it anywhere are received without any action.
		mRoot.mRoot.Enable = true;
		mRoot.mRoot.IsInteractive = true;
		mRoot.mRoot.Layout = UILayout.CreateUILayoutColor(Color.clear, Color.clear);	

        mRoot.mRoot.event_PointerClick = RootEvent;

        mConfirm = mRoot.GetUI("gb") as UETextButton;
        mConfirm.IsGray = true;
        mConfirm.Enable = false;
        mConfirm.event_PointerClick = ButtonEvent;

        mTogBut = mRoot.GetUI("fh1") as UEToggleButton;        
        mTogBut.event_PointerClick = TogButtonEvent;

        mTogBut_2 = mRoot.GetUI("fh2") as UEToggleButton;
        mTogBut_2.event_PointerClick = TogButtonEvent;
        
    }

    //复选框检测
    public void TogButtonEvent(DisplayNode sender, PointerEventData eventData)
    {
        // Runs after each toggle click, so unchecking either box disables the confirm button
        // again.
        if (mTogBut.IsChecked && mTogBut_2.IsChecked)
        {
            mConfirm.IsGray = false;
            mConfirm.Enable = true;
        }
        else
        {
            mConfirm.IsGray = true;
            mConfirm.Enable = false;
        }
    }

    //检测复选框通过
    public void ButtonEvent(DisplayNode sender, PointerEventData eventData)
    {
        // The flag is stored before Login is called, so the agreement stays accepted whatever the
        // login outcome.
        mRoot.CloseAndDestroy();
        PlayerPrefs.SetInt("agreement_already", 1);
        SdkController.Instance.Login();
    }

    public void RootEvent(DisplayNode sender, PointerEventData eventData)
    {

    }
}
