/*
 * Shows a notice dialog as a lazily created singleton. Create builds it once, and Instance stays
 * null until then. The notice text is pulled out of a CDATA-style wrapper, wrapped in recipe tags
 * and laid out in a rich text panel inside a scroll pane. That panel's height is set from its line
 * count. The two flags SysNoticeState and NoticeState decide what the confirm button does. Both
 * buttons that close the dialog destroy it and reset the singleton, so the next Create builds a
 * fresh one.
 */
using System;
using UnityEngine;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor;
using CommonUnity3D.UGUIEditor.UI;
using Assets.Scripts.Setting;
using UnityEngine.EventSystems;
public class NoticeMessage
{
    private static NoticeMessage _instance = null;
    public static NoticeMessage Instance
    {
        get
        {
            return _instance;
        }
    }
	public bool SysNoticeState
	{
		get;
		set;
	}
	public bool NoticeState
	{
		get;
		set;
	}
    public static NoticeMessage Create()
    {
        if (_instance == null)
        {
            _instance = new NoticeMessage();
            _instance.Init();
        }
        return _instance;
    }
    private NewUGui mRoot;
    private UETextButton mBtn_Close;
    private UETextBoxHtml mTHtml;
    private RichTextPan mRichText;
    private UEScrollPan mScrollPan;

    private void Init()
    {
		SysNoticeState = false;
		NoticeState = false;
        mRoot = NewUGui.CreateCS("denglu_fox/ui_.gonggao.gui.xml", 0, UITAG.GetTag("GameUiNoticeMessage"));
        mScrollPan = mRoot.GetUI("sc") as UEScrollPan;
        mRichText = new RichTextPan(false, String.Empty);
        // The panel is 10 units narrower than the scroll pane and starts 1 unit tall; setConten
        // later resizes it to the content.
        mRichText.Size2D = new Vector2(mScrollPan.Size2D.x - 10, 1);
        mScrollPan.Scrollable.Container.AddChild(mRichText);
        InitCompment();
        AddShield();
    }

    public float maxHeight()
    {
        // The result is the tallest child's height, but never less than 32. For example, children
        // of heights 20 and 45 give 45, and children all under 32 give 32.
        float maxHeight = 32;
        int childNum = mRichText.RichTextLayer.getRegionLen();
        for(int i=0; i<childNum; i++)
        {
            if(mRichText.GetChildAt(i).Size2D.y > maxHeight)
            {
                maxHeight = mRichText.GetChildAt(i).Size2D.y;
            }
        }
        return maxHeight;
    }
    
    private void AddShield()
    {
        UECanvas canvas = mRoot.GetUI("pb") as UECanvas;
        // Turns the "pb" canvas on and makes it take pointer input.
        canvas.Enable = true;
        canvas.IsInteractive = true;
    }

    private void InitCompment()
    {
        mBtn_Close = mRoot.GetUI("gb") as UETextButton;
        if (mBtn_Close != null) {
            mBtn_Close.event_PointerClick = (DisplayNode sender, PointerEventData eventData) => {
                UpdateNotice.Instance.YHTContent = string.Empty;
                mRoot.CloseAndDestroy();
                // Clearing the static field lets a later Create build a new dialog instead of
                // returning the destroyed one.
                _instance = null;
				Application.Quit();
            };
        }
        UETextButton confirmBtn = mRoot.GetUI("qd") as UETextButton;
        if (confirmBtn != null) {
            confirmBtn.event_PointerClick = (DisplayNode sender, PointerEventData eventData) => {
				//提示退出
				if(NoticeState)
				{
					PopupBox.Instance.ShowConfirmAlert (luaFunction.Instance.getLuaString("textConfig/AllText","noticeMessageTip"),()=>{
						Application.Quit();
					},()=>{},TextAnchor.MiddleCenter);
				}
				//登陆
				else if(SysNoticeState)
                {
					mRoot.CloseAndDestroy();
					_instance = null;
					// The SDK login is skipped in the test Android setup, but the login state is
					// still reset to None.
					if(!ProjectSetting.IsTestAndroid)
					{
						SdkController.Instance.Login();
					}
					LoginController.Instance.ChangeState(LoginController.State.None);
                }
            };
        }
        mTHtml = mRoot.GetUI("txt") as UETextBoxHtml;
    }

    /// <summary>
    /// 去前后标签获得文本
    /// </summary>
    /// <returns>The C data.</returns>
    /// <param name="cData">C data.</param>
    public string parseCDATA(string cData)
    {
        int AllLen = cData.Length;			//总长度
        int FStart = -1;					//起始位置
        int FEnd = -1;						//结束位置
        string tempStr = "DATA[";			//查找标记
        string retStr = string.Empty;		//需要的字符串

        // The input must contain "DATA[" and end with three closing characters. For
        // "<![CDATA[hi]]>" (length 14), FStart is 4 and FEnd is 9, so Substring(9, 2) returns
        // "hi".
        FStart = cData.LastIndexOf(tempStr);//起始位置
        FEnd = FStart + tempStr.Length; 	//结束位置
        retStr = cData.Substring(FEnd, AllLen - FEnd - 3);//从哪个开始, 截取的长度
        return retStr;
    }
    public void setConten(string conten)
    {
        string a = parseCDATA(conten);
        // The width is applied both before and after the markup is assigned, so the layout and its
        // line count use the scroll pane's width.
        mRichText.RichTextLayer.SetWidth(mScrollPan.Size2D.x);
        mRichText.XmlText = "<recipe>" + a + "</recipe>";
        mRichText.RichTextLayer.SetWidth(mScrollPan.Size2D.x);
        // The height is 25 units per line, so 4 lines give a 100-unit panel.
        mRichText.Size2D = new Vector2(mScrollPan.Size2D.x, mRichText.RichTextLayer.LineCount * 25);
    }
}
