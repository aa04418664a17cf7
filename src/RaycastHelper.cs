using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds what lies under a screen point, once per frame for the points asked for: the unit of the
/// battle whose position shows nearest the point (within PICK_RADIUS pixels), and the point of the
/// ground (y = 0) seen there through the scene's camera ("MainCamera").
/// </summary>
public class RaycastHelper
{
    private const float PICK_RADIUS = 40f;

    /// <summary>unitId is 0 when no unit is there; onGround is false when the ray misses the
    /// ground.</summary>
    public delegate void PickHandler(uint unitId, bool onGround, Vector3 groundPos);

    private struct Request
    {
        public Vector2 Position;
        public bool PickUnits;
        public PickHandler Handler;
    }

    private static RaycastHelper mInstance;

    public static RaycastHelper Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new RaycastHelper();
            }
            return mInstance;
        }
    }

    private readonly List<Request> mRequests = new List<Request>();

    public void Pick(Vector2 screenPos, bool pickUnits, PickHandler handler)
    {
        mRequests.Add(new Request { Position = screenPos, PickUnits = pickUnits, Handler = handler });
    }

    public void Update(float dt)
    {
        if (mRequests.Count == 0)
        {
            return;
        }
        Request[] requests = mRequests.ToArray();
        mRequests.Clear();
        Camera camera = GameSceneMgr.Instance.SceneCamera;
        if (camera == null)
        {
            camera = Camera.main;
        }
        if (camera == null)
        {
            return;
        }
        foreach (Request r in requests)
        {
            uint unitId = r.PickUnits ? PickUnit(camera, r.Position) : 0;
            Vector3 ground;
            bool onGround = PickGround(camera, r.Position, out ground);
            r.Handler(unitId, onGround, ground);
        }
    }

    static uint PickUnit(Camera camera, Vector2 pos)
    {
        if (TianyuBattle.Instance == null)
        {
            return 0;
        }
        uint found = 0;
        float best = PICK_RADIUS;
        foreach (KeyValuePair<uint, TianyuAICell> pair in TianyuBattle.GetAllUnits())
        {
            Vector3 screen = camera.WorldToScreenPoint(pair.Value.Position);
            float distance = Vector2.Distance(new Vector2(screen.x, screen.y), pos);
            if (screen.z > 0 && distance <= best)
            {
                best = distance;
                found = pair.Key;
            }
        }
        return found;
    }

    static bool PickGround(Camera camera, Vector2 pos, out Vector3 ground)
    {
        Vector3 near = camera.ScreenToWorldPoint(new Vector3(pos.x, pos.y, 1));
        Vector3 far = camera.ScreenToWorldPoint(new Vector3(pos.x, pos.y, 2));
        Vector3 dir = far - near;
        ground = Vector3.zero;
        if (dir.y == 0 || (near.y > 0) == (dir.y > 0))
        {
            return false;
        }
        ground = near + dir * (-near.y / dir.y);
        return true;
    }
}
