using System;
using UnityEngine;

/// <summary>
/// What the game asks of the battle camera (BattleCamera on the scene's "MainCamera"): focus the
/// actor, a unit or a point, zoom, turn, hold, the NPC talk view and the boss kill view. Times are
/// in seconds.
/// </summary>
public class CameraManager
{
    public const string MAIN_CAMERA = "MainCamera";
    public const float RESET_TIME = 0.5f;
    public const float FOCUS_TIME = 0.5f;
    public const float NPC_TALK_TIME = 0.5f;
    public const float NPC_TALK_DISTANCE = 4f;
    public const float BOSS_KILL_DISTANCE = 5f;
    public const float BOSS_KILL_TIME = 2f;

    private static CameraManager mInstance;

    public static CameraManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new CameraManager();
            }
            return mInstance;
        }
    }

    private BattleCamera mBattleCamera;

    /// <summary>The actor's usual distance (ChangeMainCameraPos with isMain sets it).</summary>
    public float MainDistance = BattleCamera.DEFAULT_DISTANCE;

    /// <summary>The camera shows an NPC talk.</summary>
    public bool isInNpcTalkCamera;

    /// <summary>The camera is on its way to an NPC talk.</summary>
    public bool mDoNpcTalk;

    /// <summary>The battle camera of the scene (made on the scene's main camera when it has none).</summary>
    public BattleCamera BattleCamera
    {
        get
        {
            if (mBattleCamera == null)
            {
                GameObject obj = GameObject.Find(MAIN_CAMERA);
                if (obj == null && Camera.main != null)
                {
                    obj = Camera.main.gameObject;
                }
                if (obj == null)
                {
                    obj = new GameObject(MAIN_CAMERA);
                    obj.AddComponent<Camera>();
                }
                mBattleCamera = obj.GetComponent<BattleCamera>();
                if (mBattleCamera == null)
                {
                    mBattleCamera = obj.AddComponent<BattleCamera>();
                }
            }
            return mBattleCamera;
        }
    }

    private static AssetCellUnit GetUnit(uint objectId)
    {
        return TianyuBattle.Instance != null ? TianyuBattle.Instance.GetBattleObject(objectId) : null;
    }

    /// <summary>Back to the actor at the usual distance and turn; smooth: over RESET_TIME.</summary>
    public void ResetCamera(bool smooth = false)
    {
        BattleCamera.MoveTo(null, null, Vector3.zero, MainDistance, 0, smooth ? RESET_TIME : 0, null);
    }

    /// <summary>Looks at the zone point pos, reaching it in time.</summary>
    public void CameraMoveTo(Vector2 pos, float time)
    {
        BattleCamera.MoveTo(null, BattleCamera.ZoneToWorld(pos.x, pos.y), Vector3.zero, BattleCamera.Distance, BattleCamera.Yaw, time, null);
    }

    public void CameraZoomTo(float distance, float time)
    {
        BattleCamera.Turn(distance, BattleCamera.Yaw, time);
    }

    public void CameraRotateTo(float angle, float time)
    {
        BattleCamera.Turn(BattleCamera.Distance, angle, time);
    }

    /// <summary>Follows the unit (a unit followed already is kept as it is).</summary>
    public void CameraFocusUnit(TianyuAIUnit unit)
    {
        if (BattleCamera.FocusUnit == unit)
        {
            return;
        }
        BattleCamera.MoveTo(unit, null, Vector3.zero, BattleCamera.Distance, BattleCamera.Yaw, FOCUS_TIME, null);
    }

    /// <summary>Looks at the zone point (x, y) for time seconds, then back to the actor.</summary>
    public void CameraHold(float x, float y, float time)
    {
        BattleCamera.MoveTo(null, BattleCamera.ZoneToWorld(x, y), Vector3.zero, BattleCamera.Distance, BattleCamera.Yaw, FOCUS_TIME, () =>
        {
            BattleCamera.MoveTo(null, BattleCamera.ZoneToWorld(x, y), Vector3.zero, BattleCamera.Distance, BattleCamera.Yaw, time, () => ResetCamera(true));
        });
    }

    /// <summary>Shows the boss that was killed close up for BOSS_KILL_TIME, then back to the actor.</summary>
    public void BossKillCamera(uint bossId)
    {
        AssetCellUnit boss = GetUnit(bossId);
        if (boss == null)
        {
            return;
        }
        BattleCamera.MoveTo(boss, null, Vector3.zero, BOSS_KILL_DISTANCE, BattleCamera.Yaw, FOCUS_TIME, () =>
        {
            BattleCamera.MoveTo(boss, null, Vector3.zero, BOSS_KILL_DISTANCE, BattleCamera.Yaw, BOSS_KILL_TIME, () => ResetCamera(true));
        });
    }

    /// <summary>The story's zoom: to distance size over time milliseconds.</summary>
    public void TaskCameraMove(int size, int time)
    {
        CameraZoomTo(size, time / 1000f);
    }

    /// <summary>Puts the camera at distance from the actor; isMain keeps it as the usual distance.</summary>
    public void ChangeMainCameraPos(int distance, bool isMain = true)
    {
        if (isMain)
        {
            MainDistance = distance;
        }
        CameraZoomTo(distance, 0);
    }

    /// <summary>
    /// Turns to the NPC talk: close on the NPC (talk: on the actor and the NPC together), then
    /// callback.
    /// </summary>
    public void NPCTalkCamera(uint npcId, bool talk, Action callback = null)
    {
        AssetCellUnit npc = GetUnit(npcId);
        if (npc == null)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }
        isInNpcTalkCamera = true;
        mDoNpcTalk = true;
        Vector3 offset = Vector3.zero;
        if (talk && TianyuBattle.Instance.Actor != null)
        {
            offset = (TianyuBattle.Instance.Actor.Position - npc.Position) / 2;
        }
        BattleCamera.MoveTo(npc, null, offset, NPC_TALK_DISTANCE, BattleCamera.Yaw, NPC_TALK_TIME, () =>
        {
            mDoNpcTalk = false;
            if (callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>Back from the NPC talk to the actor, then callback.</summary>
    public void ExitNpcTalk(Action callback)
    {
        mDoNpcTalk = false;
        BattleCamera.MoveTo(null, null, Vector3.zero, MainDistance, 0, NPC_TALK_TIME, () =>
        {
            isInNpcTalkCamera = false;
            if (callback != null)
            {
                callback();
            }
        });
    }
}
