/*
 * Wraps a UI panel built from a layout file that shows two counts and a mm:ss time, and holds one
 * effect that plays under the "effect" canvas. The constructor builds the panel, finds its labels
 * and hides it. UpdateData refreshes the labels on each call and uses the time it is given to
 * remove an effect once it has stayed long enough. PlayEffect loads a new effect asynchronously,
 * replacing any effect already shown.
 */
using System;

using UnityEngine;
using CommonUI_Unity3D.Impl;
using CommonUI;
using CommonUI.Gemo;
using ResourceManager;
using System.IO;
using CommonUnity3D.UGUIEditor.UI;


public class JiangShiHud
{

    private const string BATTLE_FILE_PAHT = "sangshi_fox/ui_sangshi_zd.gui.xml";
    //特效路径
    private const string EFFECT_PATH = "/res/effect/ui/";
    //特效持续时间
    private const int EffectShowTime = 5;

	public   NewUGui mRoot;
    private CommonUnity3D.UGUIEditor.UI.UELabel mLabel_time;
    private CommonUnity3D.UGUIEditor.UI.UELabel mLabel_jiangshi;
    private CommonUnity3D.UGUIEditor.UI.UELabel mLabel_renlei;
    //特效
    private AssetBoundleLoader mLoader;
    private CommonUnity3D.UGUIEditor.UI.UECanvas mEffect;
    private GameObject mEffect_Obj;
    //播放特效时间
    private int mEffectTime;
    private int mTime;


    public JiangShiHud()
    {

        Init();
        mRoot.Visible = false;

    }

    private void Init()
    {
        mLoader = new AssetBoundleLoader();
		mRoot = NewUGui.CreateCS(BATTLE_FILE_PAHT, 1, UITAG.GetTag("GameUiJiangShiHud"));
		mRoot.OnInit = onInit;
		mRoot.OnEnter = onEnter;
		mRoot.OnExit = onExit;
		mRoot.OnDestroy = onDestroy;

        if (mRoot != null)
        {
			// Anchors the panel and sets its pivot at top-center of its parent.
			mRoot.mRoot.Transform.anchorMax = new Vector2(0.5f, 1);
			mRoot.mRoot.Transform.anchorMin = new Vector2(0.5f, 1);
			mRoot.mRoot.Transform.pivot = new Vector2(0.5f, 1);

            InitCompmont();
        }
    }

    private void InitCompmont()
    {
        // Takes the labels and effect canvas by their names in the layout file; a name missing
        // from the layout leaves the field null.
        mLabel_time = mRoot.GetUI("sjj2") as CommonUnity3D.UGUIEditor.UI.UELabel;
        mLabel_jiangshi = mRoot.GetUI("ms2") as CommonUnity3D.UGUIEditor.UI.UELabel;
        mLabel_renlei = mRoot.GetUI("ms1") as CommonUnity3D.UGUIEditor.UI.UELabel;
        mEffect = mRoot.GetUI("effect") as CommonUnity3D.UGUIEditor.UI.UECanvas;

    }

    private bool onInit(System.Object parem)
    {
        return true;
    }
    private bool onEnter(System.Object parem)
    {
        return true;
    }
    private bool onExit(System.Object parem)
    {
        return true;
    }
    private bool onDestroy(System.Object parem)
    {
        return true;
    }

    public void Show(bool show)
    {
        mRoot.Visible = show;
        // Removes any shown effect on every show or hide.
        ClearLastEffect();
    }

    public void UpdateData(int js, int rl, int time)
    {
        mTime = time;
        mLabel_jiangshi.Text = js.ToString();
        mLabel_renlei.Text = rl.ToString();

        string str = "mm:ss";
        // Minutes wrap at 60, so 125 gives "02:05" and 3725 also gives "02:05".
        str = str.Replace("mm", ((time / 60) % 60).ToString("d2"));
        str = str.Replace("ss", (time % 60).ToString("d2"));

        mLabel_time.Text= str;

        // Checked on every update, so an effect lasts until an UpdateData call comes more than 5
        // time units after it loaded.
        ClearEffect();
    }

    public void PlayEffect(string effect)
    {
        ClearLastEffect();

        string path = EFFECT_PATH + effect;

        // The asset name is the file name without its extension.
        string assetName = Path.GetFileNameWithoutExtension(path);
        mLoader.Load(path,
            assetName,
            delegate(GameObject obj, System.Object da)
            {
                mEffect_Obj = obj;
                // The timer starts when loading finishes, not when PlayEffect is called.
                mEffectTime = mTime;

                foreach (Transform tr in mEffect_Obj.GetComponentsInChildren(typeof(Transform)))
                {
                    // Moves every child of the effect to layer 9 so it renders with the UI camera
                    // setup.
                    tr.gameObject.layer = 9;
                }
                mEffect_Obj.transform.SetParent(mEffect.Transform);
                mEffect_Obj.transform.localPosition = Vector3.zero;
                mEffect_Obj.transform.localScale = Vector3.one;

            },
            null, true, true, false);
    }

    public void ClearEffect()
    {
        // A start time of 0 or less turns the timed removal off. Example: loaded at 100, an update
        // at 106 gives 6 > 5 and removes it.
        if (mEffectTime > 0 && mTime - mEffectTime > EffectShowTime)
        {
            ClearLastEffect();
        }
    }

    public void ClearLastEffect()
    {
        if (mEffect_Obj != null)
        {
            // Destroys the object after 0.3 s but clears the reference at once, so a new effect
            // can be stored at once.
            GameObject.Destroy(mEffect_Obj, 0.3f);
            mEffect_Obj = null;
        }
    }
}
