using UnityEngine;

/// <summary>
/// Placed on a camera rig of a scene (the first-entry camera, an object named "Move"): how long
/// its camera path runs, in seconds.
/// </summary>
public class CameraEvent : MonoBehaviour
{
    public float runTime;
}
