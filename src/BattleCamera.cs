using System;
using CommonAIClient.Unity.Utils;
using UnityEngine;

/// <summary>
/// The battle's camera (on the scene's main camera object). It looks at its focus — the actor, a
/// unit or a point — from the battle's CameraHeight above and Distance behind, turned Yaw degrees
/// around it, and follows the focus smoothly (the battle's smoothTime). A move to another focus,
/// distance or turn takes the time it is given and then calls back; a shake jolts it for a while.
/// </summary>
public class BattleCamera : MonoBehaviour
{
    public const float DEFAULT_DISTANCE = 8f;
    public const float DEFAULT_HEIGHT = 9.5f;
    public const float DEFAULT_SMOOTH_TIME = 0.3f;

    /// <summary>While false (loading) the camera jumps onto its focus; once true it follows smoothly.</summary>
    public static bool mRunCamera;

    private AssetCellUnit mFocusUnit;
    private bool mFocusOnPoint;
    private Vector3 mFocusPoint;
    private Vector3 mFocusOffset;
    private Vector3 mFocus;
    private bool mPlaced;
    private float mDistance = DEFAULT_DISTANCE;
    private float mYaw;

    private bool mMoving;
    private float mMoveTime;
    private float mMovePassed;
    private Vector3 mFromFocus;
    private float mFromDistance;
    private float mFromYaw;
    private Action mOnMoved;

    private float mShakeRate;
    private float mShakeTime;

    public Camera camera
    {
        get { return GetComponent<Camera>(); }
    }

    /// <summary>The camera of the UI.</summary>
    public Camera uiCamera
    {
        get { return UGUIMgr.Instance != null ? UGUIMgr.Instance.UICamera : null; }
    }

    /// <summary>The distance the camera keeps (or is moving to).</summary>
    public float Distance { get; private set; } = DEFAULT_DISTANCE;

    /// <summary>The turn the camera keeps (or is moving to), in degrees.</summary>
    public float Yaw { get; private set; }

    /// <summary>The unit the camera follows (null: a point or the actor).</summary>
    public AssetCellUnit FocusUnit
    {
        get { return mFocusUnit; }
    }

    /// <summary>The point of the ground at zone position (x, y), height z above it.</summary>
    public static Vector3 ZoneToWorld(float x, float y, float z = 0)
    {
        return TianyuBattle.Instance != null ? TianyuBattle.Instance.ZonePos2NavPos(x, y, z) : Extensions.ZonePos2NavPos(0, x, y, z);
    }

    /// <summary>
    /// Moves over time seconds to look at unit (or, with none, at point when one is given, else at
    /// the actor) plus offset, from distance, turned yaw degrees; onMoved is called at the end. A move
    /// still going is cut short and its callback called.
    /// </summary>
    public void MoveTo(AssetCellUnit unit, Vector3? point, Vector3 offset, float distance, float yaw, float time, Action onMoved)
    {
        FinishMove();
        mFocusUnit = unit;
        mFocusOnPoint = unit == null && point.HasValue;
        mFocusPoint = point ?? Vector3.zero;
        mFocusOffset = offset;
        Distance = distance;
        Yaw = yaw;
        mFromFocus = mFocus;
        mFromDistance = mDistance;
        mFromYaw = mYaw;
        mMoveTime = time;
        mMovePassed = 0;
        mOnMoved = onMoved;
        mMoving = true;
    }

    /// <summary>Moves to distance and turn yaw over time seconds on the same focus, then onMoved.</summary>
    public void Turn(float distance, float yaw, float time, Action onMoved = null)
    {
        MoveTo(mFocusUnit, mFocusOnPoint ? mFocusPoint : (Vector3?)null, mFocusOffset, distance, yaw, time, onMoved);
    }

    public void Shake(float rate, float time)
    {
        mShakeRate = rate;
        mShakeTime = time;
    }

    private void FinishMove()
    {
        if (mMoving)
        {
            mMoving = false;
            Action onMoved = mOnMoved;
            mOnMoved = null;
            if (onMoved != null)
            {
                onMoved();
            }
        }
    }

    private Vector3 FocusTarget()
    {
        if (mFocusUnit != null && !mFocusUnit.IsDisposed)
        {
            return mFocusUnit.Position + mFocusOffset;
        }
        if (mFocusOnPoint)
        {
            return mFocusPoint + mFocusOffset;
        }
        if (TianyuBattle.Instance != null && TianyuBattle.Instance.Actor != null)
        {
            return TianyuBattle.Instance.Actor.Position + mFocusOffset;
        }
        return mFocus;
    }

    void LateUpdate()
    {
        Vector3 target = FocusTarget();
        if (mMoving)
        {
            mMovePassed += Time.deltaTime;
            float k = mMoveTime <= 0 ? 1 : Mathf.Clamp01(mMovePassed / mMoveTime);
            mFocus = mFromFocus + (target - mFromFocus) * k;
            mDistance = mFromDistance + (Distance - mFromDistance) * k;
            mYaw = mFromYaw + (Yaw - mFromYaw) * k;
            if (k >= 1)
            {
                FinishMove();
            }
        }
        else if (!mRunCamera || !mPlaced)
        {
            mFocus = target;
        }
        else
        {
            float smoothTime = TianyuBattle.Instance != null ? TianyuBattle.Instance.smoothTime : DEFAULT_SMOOTH_TIME;
            mFocus = mFocus + (target - mFocus) * (smoothTime <= 0 ? 1 : Mathf.Clamp01(Time.deltaTime / smoothTime));
        }
        mPlaced = true;

        float height = TianyuBattle.Instance != null ? TianyuBattle.Instance.CameraHeight : DEFAULT_HEIGHT;
        Vector3 position = mFocus + Quaternion.Euler(0, mYaw, 0) * new Vector3(0, height, -mDistance);
        if (mShakeTime > 0)
        {
            mShakeTime -= Time.deltaTime;
            position = position + new Vector3(UnityEngine.Random.Range(-mShakeRate, mShakeRate), UnityEngine.Random.Range(-mShakeRate, mShakeRate), 0);
        }
        transform.position = position;
        transform.LookAt(mFocus);
    }
}
