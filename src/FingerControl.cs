/*
 * Declares touch-input contracts: a speed-up state, a controller for dragging and rotating with
 * switchable flags, and handlers for one-finger and two-finger pinch gestures. Every handler
 * method returns a bool whose meaning is left to implementers.
 */
using UnityEngine;

public enum SpeedUpType
{
	NONE,
	BEGIN,
	UP,
}

public interface IFingerControl
{
	void Draging (Vector2 newpos);

	void DragEnd ();

	void Rotation (Vector2 delta);

	bool bSelection
	{get; set;}

	bool bRotation
	{get; set;}

	bool bDrag
	{get; set;}

}

#pragma warning restore 108
public interface FingerHandlerInterface
{
    bool OnFingerDown(int fingerIndex, Vector2 fingerPos);
    bool OnDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta);
    /// <summary>
    /// Besides the position, it reports how long the finger was held down.
    /// </summary>
    bool OnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown);

}
#pragma warning restore 108

#pragma warning restore 108
public interface PinchHandlerInterface
{
    bool OnPinchBegin(Vector2 fingerPos1, Vector2 fingerPos2);
    /// <summary>
    /// Pinch delta is a single float, unlike the vector delta of a one-finger drag.
    /// </summary>
    bool OnPinchMove(Vector2 fingerPos1, Vector2 fingerPos2, float delta);
    bool OnPinchEnd(Vector2 fingerPos1, Vector2 fingerPos2);
}
#pragma warning restore 108
