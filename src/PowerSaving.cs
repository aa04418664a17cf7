using CommonUnity3D.UGUIEditor;
using CommonUnity3D.UGUIEditor.UI;
using UnityEngine;

/// <summary>
/// Saves power in a loaded scene: after IDLE_TIME seconds without a touch, a dark layer covers the
/// screen ("PowerSaving") until the next touch, which only wakes the game. The timer runs from
/// startTimer (the scene is loaded) to closeTimer (it is left).
/// </summary>
public class PowerSaving : MonoBehaviour, FingerHandlerInterface
{
    public const float IDLE_TIME = 300f;
    private const float MASK_ALPHA = 0.85f;

    private static PowerSaving mInstance;

    public static PowerSaving Instance
    {
        get
        {
            if (mInstance == null)
            {
                GameObject obj = new GameObject("PowerSaving");
                DontDestroyOnLoad(obj);
                mInstance = obj.AddComponent<PowerSaving>();
            }
            return mInstance;
        }
    }

    private bool mRunning;
    private float mIdleTime;
    private UECanvas mMask;

    public bool IsSaving
    {
        get { return mMask != null; }
    }

    public void startTimer()
    {
        mRunning = true;
        mIdleTime = 0;
        if (GameGlobal.Instance != null)
        {
            GameGlobal.Instance.FGCtrl.AddFingerHandler(this);
        }
    }

    public void closeTimer()
    {
        mRunning = false;
        Wake();
    }

    void Update()
    {
        if (!mRunning || IsSaving)
        {
            return;
        }
        mIdleTime += Time.deltaTime;
        if (mIdleTime >= IDLE_TIME)
        {
            mMask = new UECanvas();
            mMask.Name = "PowerSaving";
            mMask.Layout = UILayout.CreateUILayoutColor(new Color(0, 0, 0, MASK_ALPHA), Color.clear);
            mMask.Size2D = NewUGuiManger.Instance.GetTipLayer().Size2D;
            mMask.Enable = true;
            mMask.IsInteractive = true;
            mMask.event_PointerClick = (sender, e) => Wake();
            NewUGuiManger.Instance.LayerAddChild(mMask, NewUGui.UILayer.Tip);
        }
    }

    private void Wake()
    {
        mIdleTime = 0;
        if (mMask != null)
        {
            mMask.RemoveFromParent(true);
            mMask = null;
        }
    }

    /// <summary>A touch: the idle time starts again; a touch that wakes the game goes no further.</summary>
    public bool OnFingerDown(int fingerIndex, Vector2 fingerPos)
    {
        bool saving = IsSaving;
        Wake();
        return saving;
    }

    public bool OnDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
    {
        mIdleTime = 0;
        return false;
    }

    public bool OnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
    {
        mIdleTime = 0;
        return false;
    }
}
