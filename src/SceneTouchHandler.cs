/*
 * Turns raw finger events into taps and pinches. Only the last finger to go down is tracked. If it
 * lifts within TAP_DRIFT of where it started, a pick is queued with RaycastHelper. OnPicked,
 * called from the helper's Update, then raises either a unit selection or a ground touch. Pinch
 * moves and ends go straight to their events. The handler registers itself in its constructor, and
 * only when GameGlobal exists.
 */
using UnityEngine;

/// <summary>
/// The touches on the scene of a battle: a tap (a finger lifted within TAP_DRIFT pixels of where it
/// went down) selects the unit under it, or else touches the ground there; pinches are passed on.
/// It takes its gestures from GameGlobal's FingerGesturesCtrl.
/// </summary>
public class SceneTouchHandler : FingerHandlerInterface, PinchHandlerInterface
{
    private const float TAP_DRIFT = 10f;

    public delegate void UnitSelectedHandler(uint objectId);
    public delegate void MapTouchHandler(Vector3 pos);
    public delegate void PinchMoveHandler(Vector2 fingerPos1, Vector2 fingerPos2, float delta);
    public delegate void PinchEndHandler(Vector2 fingerPos1, Vector2 fingerPos2);

    public event UnitSelectedHandler OnUnitSelected;
    public event MapTouchHandler OnMapTouch;
    public event PinchMoveHandler OnPinchMoveEvent;
    public event PinchEndHandler OnPinchEndEvent;

    /// <summary>False: taps go to the ground only.</summary>
    public bool CanTouchUnit = true;

    /// <summary>
    /// -1 while no finger is tracked; each finger down replaces it.
    /// </summary>
    private int mFinger = -1;
    private Vector2 mDownPos;
    private bool mDragged;

    public SceneTouchHandler()
    {
        if (GameGlobal.Instance != null)
        {
            GameGlobal.Instance.FGCtrl.AddFingerHandler(this);
            GameGlobal.Instance.FGCtrl.AddPinchHandler(this);
        }
    }

    public bool OnFingerDown(int fingerIndex, Vector2 fingerPos)
    {
        mFinger = fingerIndex;
        mDownPos = fingerPos;
        mDragged = false;
        return true;
    }

    public bool OnDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
    {
        if (fingerIndex == mFinger && Vector2.Distance(fingerPos, mDownPos) > TAP_DRIFT)
        {
            // Once set it stays set until the next finger down, so a finger that strays 12 pixels
            // and comes back to 3 is still no tap.
            mDragged = true;
        }
        return fingerIndex == mFinger;
    }

    public bool OnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
    {
        if (fingerIndex != mFinger)
        {
            return false;
        }
        mFinger = -1;
        if (!mDragged && Vector2.Distance(fingerPos, mDownPos) <= TAP_DRIFT)
        {
            // The answer arrives later, on RaycastHelper's next Update; with CanTouchUnit false no
            // unit is picked, unitId is 0 and only the ground counts.
            RaycastHelper.Instance.Pick(fingerPos, CanTouchUnit, OnPicked);
        }
        return true;
    }

    void OnPicked(uint unitId, bool onGround, Vector3 groundPos)
    {
        // A unit wins over the ground; when a unit is found but nobody listens for it, the ground
        // event is not raised either.
        if (unitId != 0)
        {
            if (OnUnitSelected != null)
            {
                OnUnitSelected(unitId);
            }
        }
        else if (onGround && OnMapTouch != null)
        {
            OnMapTouch(groundPos);
        }
    }

    public bool OnPinchBegin(Vector2 fingerPos1, Vector2 fingerPos2)
    {
        return true;
    }

    public bool OnPinchMove(Vector2 fingerPos1, Vector2 fingerPos2, float delta)
    {
        if (OnPinchMoveEvent != null)
        {
            OnPinchMoveEvent(fingerPos1, fingerPos2, delta);
        }
        return true;
    }

    public bool OnPinchEnd(Vector2 fingerPos1, Vector2 fingerPos2)
    {
        if (OnPinchEndEvent != null)
        {
            OnPinchEndEvent(fingerPos1, fingerPos2);
        }
        return true;
    }
}
