/*
 * Animates an experience bar by setting the fill amount of the Exp image, and drives a second
 * "simulate" bar over it. setLevelExpPushData compares the new level and experience with the EXP
 * and MAXEXP values kept in DataMgr's user data. It then either snaps the bar or sets m_bBatStart,
 * and afterwards stores the new values back. While that flag is set, Update calls expBarAction
 * once per frame. A level-up fills the bar, resets it, spawns effects and plays a sound. The
 * simulate bar runs the same way from AddSimulateExp, through m_bSimulateStart and
 * drawSimnulateExp.
 */
using UnityEngine;
using UnityEngine.UI;
using ResourceManager;
using System;
using System.IO;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor.UI;

public class ExpManager : MonoBehaviour
{

    public Image ExpKuang;
    public Image Exp;
    /// <summary>
    /// Image for the simulate bar; it is hidden in Start and in clearSimulateData, and shown by
    /// AddSimulateExp.
    /// </summary>
    public Image mSimulateExp;

    /// <summary>
    /// Set when a level-up plays its effects; Update then counts frames in count and destroys both
    /// effect objects on frame 110.
    /// </summary>
    private bool m_bStartCount = false;

    /// <summary>
    /// While true, Update calls expBarAction each frame; it is cleared when the bar reaches
    /// m_fNewPercent or when setLevelExpPushData snaps the bar.
    /// </summary>
    private bool m_bBatStart = false;

    private int m_iBarIndex;

    private int m_iLastLevel;
    private int m_iCurrentLevel;
    private int m_iCurrentExp;
    private int m_iMaxExp;
    private float m_fPercent;
    private float m_fNewPercent;
    /// <summary>
    /// The fill currently shown during the animation; it moves toward m_fNewPercent, or toward 1 on
    /// a level-up.
    /// </summary>
    private float m_fOldPercent;
    /// <summary>
    /// Fill added per frame when the level is unchanged, so the speed depends on frame rate: from
    /// 0.2 to 0.5 takes roughly six frames.
    /// </summary>
    public float m_fExpSpeed = 0.05f;

    /// <summary>
    /// Effect instances from the two showlevelUpdateExp overloads; each is recycled before a new
    /// request and destroyed by Update or deleteUpAction.
    /// </summary>
    private GameObject updateActionObj;
    private GameObject updateActionObj_2;


	private int count = 0;

    /// <summary>
    /// Set by Clear; while true, a level-up still updates the bar and HUD level but spawns no
    /// effects or sound.
    /// </summary>
    private bool m_bChangeMap = false;

    private bool m_bSimulateStart;
    private float m_fSimSpeed = 0.01f;
    private float m_fCurSimExp;
    /// <summary>
    /// Experience read from user data when initSimulateExp ran.
    /// </summary>
    private float m_fCurInitSimExp;
    /// <summary>
    /// Total experience added by AddSimulateExp calls since the last clearSimulateData; calls add
    /// up rather than replace.
    /// </summary>
    private float m_fCurAddExpMax;
    private float m_fCurSimExpPercentMax;
    private float m_fCurSimExpPercent;

    private static System.Action<AnimationInfo> sa;

    /// <summary>
    /// Holds the value returned by PlayEffectAnimation in showLevelUpAction; -1 after Start means
    /// no effect has been started.
    /// </summary>
    public int m_iUpdateActionObj { get; set; }

	// Use this for initialization
	void Start () {
        m_bChangeMap = false;

        m_iUpdateActionObj = -1;

        setmSimulateExpVisible(false);
    }


    public void test()
    {
        int v = Screen.width;
        int h = Screen.height;
        showlevelUpdateExp("/res/effect/ui/ef_ui_expupdate.assetbundles");
        showlevelUpdateExp();
    }

	// Update is called once per frame
	void Update () {
        if (m_bBatStart)
        {
            // The fields are passed in each frame, so after a level-up sets m_iLastLevel to
            // m_iCurrentLevel, the next frame takes the same-level branch.
            expBarAction(m_iLastLevel, m_iCurrentLevel, m_iCurrentExp, m_iMaxExp);
        }
        if (m_bSimulateStart)
        {
            drawSimnulateExp(m_fSimSpeed);
        }
        
		if( m_bStartCount ){
			count++;
			if( count == 70 ){
			}
			// Frame counts follow Update calls, so the effect lifetime changes with frame rate.
			if( count == 110 ){
		        m_bStartCount = false;
                count = 0;
                if (updateActionObj != null)
                {
                    Destroy(updateActionObj);
                }
                if (updateActionObj_2 != null)
                {
                    Destroy(updateActionObj_2);
                }
			}
		}
    }

    public void initExp()
    {
        // Refreshes the bar from the stored EXP/MAXEXP pair; getPercent gives 0 when MAXEXP is not
        // positive.
        setExp(getPercent());
    }

    public void deleteUpAction(bool delete)
    {
        // Destroys both effect objects at once, without waiting for Update's frame counter.
        if (delete)
        {
            if (updateActionObj != null)
            {
                Destroy(updateActionObj);
            }
            if (updateActionObj_2 != null)
            {
                Destroy(updateActionObj_2);
            }
        }
    }

    void OnEnable()
    {
        Debugger.Log("-----on enable init exp");
        // In Unity, OnEnable runs on each activation, including setting Visible to true, so
        // re-showing the bar snaps it to the stored values.
        setExp( getPercent() );
    }

    void expBarAction(int lastLevel, int cLevel, int cExp, int mExp)
    {
        // Level-up branch: the fill jumps 0.5 per frame. From 0.8 it goes to 1.3, which setExp
        // shows as full; it then resets to 0 and the same-level branch animates from 0 to the new
        // percent.
        if(lastLevel < cLevel)
        {
            float full = 1;
            m_fOldPercent += 0.5f; 
            setExp(m_fOldPercent);
            if (m_fOldPercent >= full)
            {
                m_fOldPercent = 0;
                m_iLastLevel = cLevel;
                // m_iLastLevel now equals cLevel, so the HUD shows the new level and the level-up
                // branch is not entered again.
                HudManager.Instance.HeroInfo.SetLevel(m_iLastLevel);
                if (!m_bChangeMap)
                {
                    showlevelUpdateExp("/res/effect/ui/ef_ui_expupdate.assetbundles");
                    showlevelUpdateExp();
                    showLevelUpAction();
                    playSound();
                    m_bStartCount = true;
                }
            }
        }
        else if ( lastLevel == cLevel )
        {
            m_fOldPercent += m_fExpSpeed;
            // Clamps at the target so the bar stops at the value given; the overshoot from the
            // last step is dropped.
            if (m_fOldPercent >= m_fNewPercent)
            {
                m_bBatStart = false;
                m_fOldPercent = m_fNewPercent;
            }
            setExp(m_fOldPercent);
        }
    }


    public void showLevelUpAction()
    {
        // Plays the effect only when a battle and its actor exist. The completion callback returns
        // the actor to idle and lets it be controlled again.
        if (TianyuBattle.Instance != null && TianyuBattle.Instance.Actor != null)
        {
            m_iUpdateActionObj = TianyuBattle.Instance.PlayEffectAnimation("/res/effect/ui/ef_ui_levelup.assetbundles",
                TianyuBattle.Instance.Actor,delegate(AnimationInfo sender) {
                    Debugger.Log("do out callback");
                    if (TianyuBattle.Instance != null)
                    {
                        TianyuBattle.Instance.PlayIdle();
                        TianyuBattle.Instance.SetCanOperate(true);
                    }
                }
                , true, "foot_buff");
        }
    }

    public void playSound()
    {
        TianyuSoundManager tSound = TianyuSoundManager.GetTianyuInstance();
        // Plays the level-up sound through the shared sound manager.
        tSound.PlaySound("/res/sound/static/uisound/levelup.assetBundles", false, false);
    }

    public void showlevelUpdateExp(string filename)
    {
        string fileEvent = Path.GetFileNameWithoutExtension(filename);
        // Returns the previous instance to ResourceMgr before requesting a new one, so repeated
        // level-ups do not stack this effect.
        if (updateActionObj != null)
        {
            ResourceMgr.Instance.CollectUnitInstance(updateActionObj);
        }
        // The instance arrives in a callback, so updateActionObj is set only once loading is done
        // and may still be null right after this call.
        ResourceMgr.Instance.RequestUnitInstance(filename, delegate(string url, GameObject gameobj, System.Object obj)
        {
            gameobj.AddComponent<ParticleScale>();
            gameobj.transform.parent = this.gameObject.transform;
            gameobj.transform.localScale = new Vector3(1, 1, 1); ;
            // Places the effect at a fixed local offset under this object, on the UI layer.
            gameobj.transform.localPosition = new Vector3(-10, 308, 0);
            updateActionObj = gameobj;

            UIDepthUnit.SetLayer(gameobj, (int)PublicConst.LayerSetting.UI);
        }, null);
    }

    public void showlevelUpdateExp()
    {
        string filename = "/res/effect/ui/ef_ui_expupdate_01.assetbundles";
        string fileEvent = Path.GetFileNameWithoutExtension(filename);
        if (updateActionObj_2 != null)
        {
            ResourceMgr.Instance.CollectUnitInstance(updateActionObj_2);
        }
        ResourceMgr.Instance.RequestUnitInstance(filename, delegate(string url, GameObject gameobj, System.Object obj)
        {
            // Puts the second effect at half the tip layer's height, or at y 0 when there is no
            // tip layer.
            DisplayNode tipsLayer = NewUGuiManger.Instance.GetTipLayer();
            float posy = 0f;
            if (tipsLayer != null)
            {
                posy = tipsLayer.Size2D.y / 2;    
            }
            gameobj.AddComponent<ParticleScale>();
            gameobj.transform.parent = this.gameObject.transform;
            gameobj.transform.localScale = new Vector3(1, 1, 1);
            gameobj.transform.localPosition = new Vector3(-10, posy, 0);
            UIDepthUnit.SetLayer(gameobj, (int)PublicConst.LayerSetting.UI);
            updateActionObj_2 = gameobj;
        }, null);
    }

    public void setLevelExpPushData(int lastLevel, int cLevel, int cExp, int mExp)
    {
        m_iLastLevel = lastLevel;
        m_iCurrentLevel = cLevel;
        m_iCurrentExp = cExp;
        m_iMaxExp = mExp;
        float exp = DataMgr.Instance.UserData.TryToGetIntAttribute(UserDatas.NotiFyStatus.EXP, 0);
        float maxExp = DataMgr.Instance.UserData.TryToGetIntAttribute(UserDatas.NotiFyStatus.MAXEXP, 0);
        // Experience fell with no level gain, so the bar jumps straight to cExp/mExp. For example,
        // stored exp 500 and cExp 300 at the same level snaps it to 300/mExp.
        if (cExp < exp && lastLevel >= cLevel)
        {
            float percent = (float)cExp / (float)mExp;
            m_bBatStart = false;
            setExp(percent);
        }
        else
        {
            m_bBatStart = true;
            // A MAXEXP of 0 means no earlier values are stored; the animation then starts from
            // whatever m_fOldPercent already holds.
            if (maxExp <= 0)
            {
                m_fPercent = (float)cExp / (float)mExp;
                m_fNewPercent = (float)cExp / (float)mExp;
            }
            else
            {
                m_fNewPercent = (float)cExp / (float)mExp;
                // Starts the animation from the old stored ratio, read before the new values
                // overwrite it below.
                m_fOldPercent = (float)DataMgr.Instance.UserData.TryToGetIntAttribute(UserDatas.NotiFyStatus.EXP, 0) / (float)DataMgr.Instance.UserData.TryToGetIntAttribute(UserDatas.NotiFyStatus.MAXEXP, 0);
                if (m_iLastLevel < m_iCurrentLevel)
                {
                    m_fPercent = (float)cExp / (float)mExp;
                }
            }
        }

        // Stores the new values last, so the next call compares against these, and getPercent,
        // updateExp and the simulate bar read them.
        DataMgr.Instance.UserData.SetAttribute(UserDatas.NotiFyStatus.EXP, cExp, false);
        DataMgr.Instance.UserData.SetAttribute(UserDatas.NotiFyStatus.MAXEXP, mExp, false);
        DataMgr.Instance.UserData.SetAttribute(UserDatas.NotiFyStatus.LEVEL, cLevel, false);
    }

    public void updateExp(int cExp)
    {
        float maxExp = DataMgr.Instance.UserData.TryToGetIntAttribute(UserDatas.NotiFyStatus.MAXEXP, 0);
        // Divides by the stored MAXEXP with no zero check, unlike getPercent.
        float percent = (float)cExp / maxExp;
        setExp(percent);
    }

    private void setExp(float percent)
    {
        // Only values above 1 are clamped; Image.fillAmount limits the range further.
        if (percent >= 1)
        {
            percent = 1;
        }
        Exp.fillAmount = percent;
    }

    public void clearSimulateData()
    {
        m_bSimulateStart = false;
        m_fCurSimExp = 0;
        m_fCurInitSimExp = 0;
        m_fCurAddExpMax = 0;
        m_fCurSimExpPercentMax = 0f;
        m_fCurSimExpPercent = 0;
        setmSimulateExpVisible(false);
    }

    /// <summary>
    /// Each call adds to the running total and retargets the simulate bar. With stored exp 200,
    /// MAXEXP 1000 and two calls of 100, the target becomes (200+200)/1000 = 0.4.
    /// </summary>
    public void AddSimulateExp(int addExp)
    {
        setmSimulateExpVisible(true);
        float maxExp = DataMgr.Instance.UserData.TryToGetIntAttribute(UserDatas.NotiFyStatus.MAXEXP, 0);
        float exp = DataMgr.Instance.UserData.TryToGetIntAttribute(UserDatas.NotiFyStatus.EXP, 0);
        m_bSimulateStart = true;
        m_fCurAddExpMax = m_fCurAddExpMax + addExp;
        m_fCurSimExpPercentMax = (m_fCurAddExpMax + exp) / maxExp;
    }

    /// <summary>
    /// Starts the simulate bar at the stored ratio. Call it before AddSimulateExp, or the animation
    /// starts from whatever m_fCurSimExpPercent last held.
    /// </summary>
    public void initSimulateExp()
    {
        float percent = getPercent();
        m_fCurSimExp = DataMgr.Instance.UserData.TryToGetIntAttribute(UserDatas.NotiFyStatus.EXP, 0);
        m_fCurInitSimExp = m_fCurSimExp;
        m_fCurSimExpPercent = percent;
        setSimulateExp(percent);
    }

    public void setSimulateExp(float percent)
    {
        if (percent >= 1)
        {
            percent = 1;
        }
        mSimulateExp.fillAmount = percent;
    }

    public void drawSimnulateExp(float SimSpeed)
    {
        // Moves 0.01 per frame when called from Update, and stops at the target set by
        // AddSimulateExp.
        m_fCurSimExpPercent += SimSpeed;
        if (m_fCurSimExpPercent >= m_fCurSimExpPercentMax)
        {
            m_fCurSimExpPercent = m_fCurSimExpPercentMax;
            m_bSimulateStart = false;
        }
        setSimulateExp(m_fCurSimExpPercent);
    }


    private float getPercent()
    {
        float exp = DataMgr.Instance.UserData.TryToGetIntAttribute(UserDatas.NotiFyStatus.EXP, 0);
        float maxExp = DataMgr.Instance.UserData.TryToGetIntAttribute(UserDatas.NotiFyStatus.MAXEXP, 0);
        float percent = 0f;
        // Guards against a missing or zero MAXEXP by returning 0.
        if (maxExp > 0)
        {
            percent = exp / maxExp;
        }
        return percent;
    }

    public bool Visible
    {
        get {
            return gameObject.activeSelf;
        }
        set {
            gameObject.SetActive(value);
        }
    }

    public void Clear()
    {
        // Flags a map change so later level-ups skip effects and sound; nothing in this class
        // clears the flag.
        m_bChangeMap = true;
    }

    private void setmSimulateExpVisible(bool show)
    {
        mSimulateExp.gameObject.SetActive(show);
    }
}
