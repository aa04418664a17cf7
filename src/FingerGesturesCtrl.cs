using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands the finger gestures to the game's handlers (the scene's touch handler), the newest first,
/// until one takes the gesture. The gestures come from the finger-gesture plug-in (here: the host,
/// in screen pixels).
/// </summary>
public class FingerGesturesCtrl : MonoBehaviour
{
    private readonly List<FingerHandlerInterface> mFingerHandlers = new List<FingerHandlerInterface>();
    private readonly List<PinchHandlerInterface> mPinchHandlers = new List<PinchHandlerInterface>();

    public void AddFingerHandler(FingerHandlerInterface handler)
    {
        mFingerHandlers.Add(handler);
    }

    public void AddPinchHandler(PinchHandlerInterface handler)
    {
        mPinchHandlers.Add(handler);
    }

    /// <summary>Forgets every handler (the scene that made them is gone).</summary>
    public void Clear()
    {
        mFingerHandlers.Clear();
        mPinchHandlers.Clear();
    }

    public void FingerDown(int fingerIndex, Vector2 fingerPos)
    {
        for (int i = mFingerHandlers.Count - 1; i >= 0 && !mFingerHandlers[i].OnFingerDown(fingerIndex, fingerPos); i--)
        {
        }
    }

    public void DragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
    {
        for (int i = mFingerHandlers.Count - 1; i >= 0 && !mFingerHandlers[i].OnDragMove(fingerIndex, fingerPos, delta); i--)
        {
        }
    }

    public void FingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
    {
        for (int i = mFingerHandlers.Count - 1; i >= 0 && !mFingerHandlers[i].OnFingerUp(fingerIndex, fingerPos, timeHeldDown); i--)
        {
        }
    }

    public void PinchBegin(Vector2 fingerPos1, Vector2 fingerPos2)
    {
        for (int i = mPinchHandlers.Count - 1; i >= 0 && !mPinchHandlers[i].OnPinchBegin(fingerPos1, fingerPos2); i--)
        {
        }
    }

    public void PinchMove(Vector2 fingerPos1, Vector2 fingerPos2, float delta)
    {
        for (int i = mPinchHandlers.Count - 1; i >= 0 && !mPinchHandlers[i].OnPinchMove(fingerPos1, fingerPos2, delta); i--)
        {
        }
    }

    public void PinchEnd(Vector2 fingerPos1, Vector2 fingerPos2)
    {
        for (int i = mPinchHandlers.Count - 1; i >= 0 && !mPinchHandlers[i].OnPinchEnd(fingerPos1, fingerPos2); i--)
        {
        }
    }
}
