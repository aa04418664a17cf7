/*
 * Shows an on-screen indicator that points from an actor toward a fixed map position or a moving
 * unit, and hides it once the actor gets close. Look sets the actor and target and shows the root.
 * Every frame, Update flashes the JianTou images, follows the target unit, re-aims the rotating
 * part and checks the distance, in that order. Any loss of the battle, the actor or the target
 * unit goes through DoEnd, which clears all state and hides the root.
 */
using UnityEngine;
using UnityEngine.UI;

//找到指定目标
public class LookAtTarget : MonoBehaviour
{
    /// <summary>
    /// Frames each flash step lasts in DoShan.
    /// </summary>
    private const int SPEED = 7;
    /// <summary>
    /// Distance in map units at which JudgeEnd ends the indicator.
    /// </summary>
    private const int DISTANCE = 5;
    /// <summary>
    /// Horizontal local offset used for the two root positions.
    /// </summary>
    private const int SHOWOFFX = 100;

    public GameObject UIRoot;
    public GameObject UIZhuan;
    public Image[] JianTou;

    private Vector3 Pos_Zuo;
    private Vector3 Pos_You;

    private TianyuAIUnit mActor;
    private TianyuAICell mTargetUnit;
    private Vector2 mTargetPos;
    private bool mIsUnit = false;
    private bool mIsShow = false;
    private int mIndex;

    void OnDisable()
    {
        // Only the references are dropped here; if mIsShow is still true, the next UpdateLook
        // finds no actor and calls DoEnd.
        mActor = null;
        mTargetUnit = null;
    }
    // Use this for initialization
    void Start()
    {
        UIRoot.SetActive(false);
        // Both positions keep the root's starting y and z and differ only in x, -100 or +100.
        Pos_Zuo = new Vector3(-SHOWOFFX, UIRoot.transform.localPosition.y, UIRoot.transform.localPosition.z);
        Pos_You = new Vector3(SHOWOFFX, UIRoot.transform.localPosition.y, UIRoot.transform.localPosition.z);
    }

    // Update is called once per frame
    void Update()
    {
        DoShan();
        UpdateUnit();
        UpdateLook();
        JudgeEnd();
    }

    public void Clear()
    {
        DoEnd();
    }

    private void DoShan()
    {
        if (mIsShow)
        {
            // Cycles through JianTou.Length+1 steps of SPEED frames, with mIndex reset once it
            // passes the cycle end.
            if (mIndex++ >= (JianTou.Length + 1) * SPEED)
            {
                mIndex = 0;
            }
            // Lights image value and the one before it. With 3 images and SPEED 7: frames 0–6
            // light image 0, 7–13 light images 0–1, 14–20 light images 1–2, and 21–27 light image
            // 2 only, since step 3 has no image.
            int value = mIndex / SPEED % (JianTou.Length + 1);
            int value_back = value - 1;
            for (int i = 0; i < JianTou.Length; i++)
            {
                JianTou[i].enabled = false;
            }
            for (int i = 0; i < JianTou.Length; i++)
            {
                if (i == value || i == value_back)
                {
                    JianTou[i].enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// 看到坐标
    /// </summary>
    public void Look(uint actorid, float x, float y)
    {
        if (TianyuBattle.Instance != null)
        {
            // The indicator shows only if actorid resolves to a TianyuAIUnit; otherwise state
            // stays as it was.
            mActor = TianyuBattle.Instance.GetBattleObject(actorid) as TianyuAIUnit;
            if (mActor != null)
            {
                mTargetPos = new Vector2(x, y);
                mIsShow = true;
                mIsUnit = false;
                // Aims before activating so the root does not appear for a frame with an old
                // rotation.
                UpdateLook();
                UIRoot.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 看到单位
    /// </summary>
    public void Look(uint actorid, uint targetid)
    {
        if (TianyuBattle.Instance != null)
        {
            mActor = TianyuBattle.Instance.GetBattleObject(actorid) as TianyuAIUnit;
            // Unit mode: the target position is read from the unit again every frame in
            // UpdateUnit.
            mTargetUnit = TianyuBattle.Instance.GetBattleObject(targetid);
            if (mActor != null && mTargetUnit != null)
            {
                mTargetPos = new Vector2(mTargetUnit.X, mTargetUnit.Y);
                mIsShow = true;
                mIsUnit = true;
                UpdateLook();
                UIRoot.SetActive(true);
            }
        }
    }

    private void UpdateUnit()
    {
        // Drops disposed objects first, so the checks below treat them as gone.
        if (mActor != null && mActor.IsDisposed)
        {
            mActor = null;
        }
        if (mTargetUnit != null && mTargetUnit.IsDisposed)
        {
            mTargetUnit = null;
        }
        // Only unit mode follows the target; a lost actor or target ends the indicator.
        if (mIsShow && mIsUnit)
        {
            if (TianyuBattle.Instance != null && mActor != null)
            {
                if (mTargetUnit != null && !mTargetUnit.IsDisposed)
                {
                    mTargetPos = new Vector2(mTargetUnit.X, mTargetUnit.Y);
                }
                else
                {
                    DoEnd();
                }
            }
            else
            {
                DoEnd();
            }
        }

    }

    private void UpdateLook()
    {
        if (TianyuBattle.Instance != null && mActor != null && mIsShow)
        {
            // Aims from the target toward a point BodyHeight above the actor's position,
            // subtracting from Y.
            Vector2 fromTarget = new Vector2(mActor.X, mActor.Y - mActor.Info.BodyHeight) - mTargetPos;
            // Vector2.Angle is unsigned (0–180), so the sign comes from the x test below. The root
            // also moves to the matching side.
            float angle = Vector2.Angle(Vector2.up, fromTarget);
            if (fromTarget.x < 0)
            {
                angle = -angle;
                UIRoot.transform.localPosition = Pos_You;
            }
            else
            {
                UIRoot.transform.localPosition = Pos_Zuo;
            }
            UIZhuan.transform.localEulerAngles = new Vector3(0, 0, angle);
        }
        else if (mIsShow)
        {
            DoEnd();
        }
    }

    /// <summary>
    /// Returns true when the indicator has ended or has nothing to show. A false result means it is
    /// still active. The distance uses the actor position without the BodyHeight offset.
    /// </summary>
    private bool JudgeEnd()
    {
        bool result = false;
        if (TianyuBattle.Instance != null && mActor != null && mIsShow)
        {
            float dis = Vector2.Distance(new Vector2(mActor.X, mActor.Y), mTargetPos);
            if (dis < DISTANCE)
            {
                DoEnd();
                result = true;
            }
        }
        else
        {
            result = true;
        }
        return result;
    }

    private void DoEnd()
    {
        mIsUnit = false;
        mActor = null;
        mTargetUnit = null;
        mIsShow = false;
        UIRoot.SetActive(false);
    }

    /// <summary>
    /// 隐藏
    /// </summary>
    public void Hide(bool h)
    {
        if (h)
        {
            mIsShow = false;
            UIRoot.SetActive(false);
        }
        else
        {
            if (mActor != null)
            {
                mIsShow = true;
                if (!JudgeEnd())
                {
                    UIRoot.SetActive(true);
                }
            }
        }
    }
}
