using UnityEngine;

/// <summary>
/// Keeps a UI object over a scene object: each frame the target's position (plus offset) is taken
/// to the screen through GameCamera (the main camera when not set) and back into the UI through
/// the UI camera. With UpdateOnce it is placed once each time it is shown.
/// </summary>
public class UIFollowTarget : MonoBehaviour
{
    public Transform target;
    public Vector3 offset;
    public Camera GameCamera;
    public Camera UICamera;
    public bool UpdateOnce;

    private bool mPlaced;

    void OnEnable()
    {
        mPlaced = false;
    }

    void LateUpdate()
    {
        if (target == null || (UpdateOnce && mPlaced))
        {
            return;
        }
        Camera game = GameCamera != null ? GameCamera : Camera.main;
        if (UICamera == null && UGUIMgr.Instance != null)
        {
            UICamera = UGUIMgr.Instance.UICamera;
        }
        if (game == null || UICamera == null)
        {
            return;
        }
        Vector3 screen = game.WorldToScreenPoint(target.position + offset);
        Vector3 pos = UICamera.ScreenToWorldPoint(screen);
        transform.position = new Vector3(pos.x, pos.y, 0);
        mPlaced = true;
    }
}
