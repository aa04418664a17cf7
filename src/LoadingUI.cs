/*
 * Controls a singleton loading screen that shows a progress bar, two effect objects and a random
 * background and tip. Steps derived from LoadingInterface are queued with AddLoad. FixedUpdate
 * runs them one at a time from the front of the queue and adds an equal share to the bar for each
 * finished step. When the queue empties, the screen hides itself. The Visible setter is the
 * central switch: it resets progress, starts effect loading when shown, and draws a new background
 * and tip when hidden so the next showing differs.
 */
using UnityEngine;
using UnityEngine.UI;
using ResourceManager;

using System;
using System.Collections.Generic;
using Assets.Scripts.Game.GameMenu.Login;
using System.Diagnostics;



public class LoadingUI : MonoBehaviour
{
    static LoadingUI mInstance = null;

    public static LoadingUI Instance
    {
        get
        {
            return mInstance;
        }
    }

    private void Start()
    {
        // Only the first instance registers itself. The component is looked up on the object named
        // LoadingUI and added there if missing.
        if (mInstance == null)
        {
            loadingObj = GameObject.Find("LoadingUI");

            if (loadingObj == null)
            {
                Debugger.LogError("loadingObj is null");
                return;
            }

            mInstance = loadingObj.GetComponent<LoadingUI>();

            if (mInstance == null)
            {
                mInstance = loadingObj.AddComponent<LoadingUI>();
            }

            // mVisible starts true, so this assignment runs the setter, which deactivates the
            // object and stops progress updates.
            Visible = false;

            IsInitOver = false;
        }
    }

    public GameObject mBackground;
    public Image mLoadingProgress;
    public Image mLoadingBG;
    public Text mProgressText;
    public Text mTips;
    public Image mLoadingEffNode;

    private GameObject mLoadingEff;
    private GameObject mFishEff;

    private float m_percent;

    private bool m_IsUpdate = false;

    private bool mIsAutoLoad = false;
    private float mAutoLoadSpeed = 0.0f;

    private int mMangerCount = 0;

    private bool mUiInited;

    public void Init()
    {
        Visible = false;

        // These fixed images go to mLoadingBG and the bar. The random picture goes to mBackground
        // through InitUI.
        CommonUI_Unity3D.Impl.UnityImage UnityBGImage = GameUtil.CreateUnityImage("loading3", "/big_picture/", ".png");
        if (UnityBGImage != null)
        {
            Sprite BGImage = CommonUnity3D.UGUI.UIUtils.CreateSprite(UnityBGImage, new Rect(0, 0, UnityBGImage.Width, UnityBGImage.Height), new Vector2(0.5f, 0.5f));
            mLoadingBG.sprite = BGImage;
            mLoadingBG.material = UnityBGImage.TextureMaterial;
        }

        CommonUI_Unity3D.Impl.UnityImage UnityLoadingBarImage = GameUtil.CreateUnityImage("loading2", "/big_picture/", ".png");
        if (UnityLoadingBarImage != null)
        {
            Sprite LoadingBarImage = CommonUnity3D.UGUI.UIUtils.CreateSprite(UnityLoadingBarImage, new Rect(0, 0, UnityLoadingBarImage.Width, UnityLoadingBarImage.Height), new Vector2(0.5f, 0.5f));
            mLoadingProgress.sprite = LoadingBarImage;
            mLoadingProgress.material = UnityLoadingBarImage.TextureMaterial;
            // A horizontal filled image lets RefreshLoading show progress by setting fillAmount,
            // for example 0.42 fills 42 percent of the width.
            mLoadingProgress.type = Image.Type.Filled;
            mLoadingProgress.fillMethod = Image.FillMethod.Horizontal;
        }

        InitUI();

        

        NewUGuiManger.Instance.SetTipDepth(loadingObj, 990);
    }

    public void setDepth()
    {
        UIDepthUnit.SetDepthHandler(loadingObj, 20991, true, 5);
    }

    public bool IsInitOver { get; set; }

    public void initEffect()
    {
        // loadCount counts outstanding requests. IsInitOver turns true in loadOver once every
        // callback has decremented it back to zero.
        if (!IsInitOver)
        {
            loadCount++;
            ResourceManager.ResourceMgr.Instance.RequestUnitInstance("/res/effect/ui/ef_ui_progressbar.assetbundles", LoadLoadingEffect, null);
            loadCount++;
            ResourceManager.ResourceMgr.Instance.RequestUnitInstance("/res/effect/ui/ef_ui_fish.assetbundles", LoadFishEffect, null);

        }
    }
    void loadOver()
    {
        loadCount--;
        if (loadCount == 0)
        {
            IsInitOver = true;
        }
    }



    void LoadLoadingEffect(string url, GameObject obj, object userdata)
    {
        // A destroyed MonoBehaviour compares equal to null in Unity. The counter is still
        // decremented so that it stays balanced.
        if (this == null)
        {
            loadOver();
            return;
        }

        mLoadingEff = obj;
        mLoadingEff.transform.SetParent(mLoadingEffNode.transform, false);
        // The effect starts at the left edge, half the node height down. RefreshLoading moves it
        // along the width as progress grows.
        mLoadingEff.transform.localPosition = new Vector3(0, -mLoadingEffNode.rectTransform.sizeDelta.y / 2, 0);
        Transform[] trans = mLoadingEff.GetComponentsInChildren<Transform>();

        NewUGuiManger.Instance.SetEffectLocalDepth(mLoadingEff, loadingObj, 1);


        mLoadingEff.SetActive(isShowUI);

		m_IsUpdate = isShowUI;

        loadOver();

    }


    void LoadFishEffect(string url, GameObject obj, object userdata)
    {
        if (this == null)
        {
            loadOver();
            return;
        }

        mFishEff = obj;
        mFishEff.transform.SetParent(mLoadingEffNode.transform, false);
        // The fish effect sits above the node. Later, RefreshLoading moves it to half the node
        // height, at the same horizontal position as the bar effect.
        mFishEff.transform.localPosition = new Vector3(0, mLoadingEffNode.rectTransform.sizeDelta.y + 10, 0);
        NewUGuiManger.Instance.SetEffectLocalDepth(mFishEff, loadingObj, 1);

        mFishEff.SetActive(isShowUI);


		m_IsUpdate = isShowUI;

        loadOver();
    }

    public void SetPercent(float percent)
    {
        m_percent = percent;
    }

    public void Reset()
    {
        mAutoLoadSpeed = 0.0f;
        mIsAutoLoad = false;
        SetPercent(0.0f);
        // The share per finished step comes from this count. With 4 queued steps, each adds 1/4 =
        // 0.25, so the steps should be added before Reset is called.
        mMangerCount = mLoadManager.Count;
        if (transform != null)
        {
            Vector3 v = transform.localPosition;
            // Pushes the screen to z = -1500 in local space.
            v.z = -1500;
            transform.localPosition = v;
        }
    }

    public void autoloading(bool flag)
    {
        // The speed restarts at 0 each time, so automatic filling always begins slowly.
        mIsAutoLoad = flag;
        mAutoLoadSpeed = 0.0f;
    }

    public void ReLoadbg()
    {
        CommonUI_Unity3D.Impl.UnityImage UnityBGImage = Assets.Scripts.Game.GameMenu.LoadingImageManager.ReloadBg();
        if (UnityBGImage != null)
        {
            Sprite BGImage = CommonUnity3D.UGUI.UIUtils.CreateSprite(UnityBGImage, new Rect(0, 0, UnityBGImage.Width, UnityBGImage.Height), new Vector2(0.5f, 0.5f));
            var bgImage = mBackground.GetComponent<Image>();
            bgImage.sprite = BGImage;
            bgImage.material = UnityBGImage.TextureMaterial;
        }

        if (!Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
        {
            string totalNumStr = ConfigMgr.Instance.TxtCfg.GetTextByKey(TextConfig.Type.LOGIN, "LoadingTip_Num");
            // The tip count is read as text, and int.Parse throws if it is not an integer. With a
            // count of 5, the upper bound 6 is excluded, so the drawn keys run from LoadingTip_1
            // to LoadingTip_5.
            int totalNum = int.Parse(totalNumStr);
            int randomNum = UnityEngine.Random.Range(1, totalNum + 1);
            mTips.text = ConfigMgr.Instance.TxtCfg.GetTextByKey(TextConfig.Type.LOGIN, "LoadingTip_" + randomNum);
        }
    }

    public void InitUI()
    {
        ReLoadbg();
        // mUiInited lets the Visible setter draw a new background only after this first load.
        mUiInited = true;
    }

    public void Release()
    {
        Visible = false;
    }

    void FixedUpdate()
    {
        if (mLoadingProgress != null && mProgressText != null)
        {
            if (m_IsUpdate)
            {
                if (mLoadManager.Count > 0)
                {
                    // Only the front step is handled per tick. Its first tick calls LoadBegin, and
                    // later ticks poll LoadOver until it returns true.
                    LoadingInterface pLoad = mLoadManager[0];

                    if (pLoad != null)
                    {
                        if (!pLoad.IsInit)
                        {
                            pLoad.LoadBegin();
                            pLoad.IsInit = true;
                        }
                        else if (pLoad.LoadOver())
                        {
                            m_percent += (1 / (float)mMangerCount);
                            mLoadManager.Remove(pLoad);

                            if (mLoadManager.Count == 0)
                            {
                                // Hiding resets the percentage to 0 and stops updates through the
                                // Visible setter.
                                Visible = false;
                            }
                        }
                    }
                }
                if (mIsAutoLoad)
                {
                    // The check uses the speed from before this tick's increase. Starting at 0,
                    // the percentage runs 0.05, 0.15, 0.30, 0.50, 0.75, and on the sixth tick 0.75
                    // + 0.25 reaches 1.0 and is clamped there.
                    if (m_percent + mAutoLoadSpeed >= 1.0f)
                    {
                        m_percent = 1.0f;
                        mIsAutoLoad = false;
                    }
                    else
                    {
                        mAutoLoadSpeed += 0.05f;
                        m_percent += mAutoLoadSpeed;
                    }
                }
                RefreshLoading(m_percent);
            }
        }
    }

    void RefreshLoading(float percent)
    {
        mLoadingProgress.fillAmount = percent;
        // The label rounds up, for example 0.423 shows 43%.
        mProgressText.text = Mathf.CeilToInt(percent * 100) + "%";
        if (mLoadingEff != null)
        {
            mLoadingEff.transform.localPosition = new Vector3(mLoadingEffNode.rectTransform.rect.width * percent, -mLoadingEffNode.rectTransform.rect.height / 2, 0);
        }
        if (mFishEff != null)
        {
            mFishEff.transform.localPosition = new Vector3(mLoadingEffNode.rectTransform.rect.width * percent, mLoadingEffNode.rectTransform.rect.height / 2, 0);
        }
    }

    public void AddLoad(LoadingInterface _load)
    {
        // Steps already queued are ignored. LoadingInterface does not override Equals, so this
        // check compares references.
        if (!mLoadManager.Contains(_load))
        {
            mLoadManager.Add(_load);
        }
    }




    private List<LoadingInterface> mLoadManager = new List<LoadingInterface>();

    private bool mVisible = true;
    public bool Visible
    {
        get
        {
            return mVisible;
        }
        set
        {
            // Nothing happens when the value does not change. A change always zeroes the progress
            // and redraws the bar before showing or hiding.
            if (mVisible != value)
            {
                mVisible = value;

				m_IsUpdate = mVisible;
               

                m_percent = 0;

                RefreshLoading(m_percent);

                if (mVisible)
                {
                    initEffect();
                }
                else if (mUiInited)
                {
                    ReLoadbg();
                }

                gameObject.SetActive(mVisible);
            }
        }
    }

    private int loadCount = 0;
    private bool isShowUI = true;
    private GameObject loadingObj;
}
