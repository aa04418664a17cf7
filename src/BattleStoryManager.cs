using System;
using System.Collections.Generic;
using Assets.Scripts.Game.Story;
using CommonAI.Zone;
using UnityEngine;

/// <summary>
/// What the story steps do to the battle: its units (move, animate, the story's own objects), the
/// camera, the effects and the scene's own effects and cameras (objects of the map). Positions are
/// zone positions; times are in seconds. BattleRun ticks it every frame while a story plays or
/// something of it is under way, and it ticks the story player.
/// </summary>
public class BattleStoryManager
{
    public delegate void UnitMoveOK();

    private const string IDLE_ANIM = "n_idle";

    private class Timed
    {
        public float Left;
        public Action Action;
    }

    private class UnitMove
    {
        public AssetCellUnit Unit;
        public Vector3 Target;
        public float Speed;
        public UnitMoveOK OnArrived;
    }

    private static BattleStoryManager gInstance;

    public static BattleStoryManager GetInstance()
    {
        if (gInstance == null)
        {
            gInstance = new BattleStoryManager();
        }
        return gInstance;
    }

    private readonly List<Timed> mTimed = new List<Timed>();
    private readonly List<UnitMove> mMoves = new List<UnitMove>();
    private readonly Dictionary<uint, TianyuAIUnit> mStoryUnits = new Dictionary<uint, TianyuAIUnit>();
    private readonly List<uint> mStoryObjects = new List<uint>();
    private readonly HashSet<uint> mStoryActors = new HashSet<uint>();
    private readonly Dictionary<int, int> mEffects = new Dictionary<int, int>();
    private readonly ComAIEffectPlayer mEffectPlayer = new ComAIEffectPlayer(null);
    private GameObject mSceneCamera;

    /// <summary>A story plays, or something it started is still under way.</summary>
    public bool isStory
    {
        get { return StoryPlayer.GetInstance().GetStoryIsRunnting() || mTimed.Count > 0 || mMoves.Count > 0; }
    }

    public void Update(int intervalMS)
    {
        float seconds = intervalMS / 1000f;
        foreach (UnitMove move in mMoves.ToArray())
        {
            UpdateMove(move, seconds);
        }
        foreach (Timed timed in mTimed.ToArray())
        {
            timed.Left -= seconds;
            if (timed.Left <= 0 && mTimed.Remove(timed))
            {
                timed.Action();
            }
        }
        StoryPlayer.GetInstance().Update();
    }

    private void After(float seconds, Action action)
    {
        if (action != null)
        {
            mTimed.Add(new Timed { Left = seconds, Action = action });
        }
    }

    #region units

    /// <summary>A unit whose model is in (the units tell it when they have loaded).</summary>
    public void AddStroyObjectCallBack(TianyuAIUnit unit)
    {
        mStoryUnits[unit.ObjectID] = unit;
    }

    /// <summary>The unit of that ID: a loaded unit, one of the story's objects or a unit of the battle.</summary>
    private AssetCellUnit GetStoryUnit(uint unitId)
    {
        TianyuAIUnit loaded;
        if (mStoryUnits.TryGetValue(unitId, out loaded) && !loaded.IsDisposed)
        {
            return loaded;
        }
        if (TianyuBattle.Instance == null)
        {
            return null;
        }
        AssetCellUnit cg = TianyuBattle.Instance.GetCGUnit(unitId);
        if (cg != null)
        {
            return cg;
        }
        return TianyuBattle.Instance.GetBattleObject(unitId);
    }

    /// <summary>
    /// Puts a story object (a unit of that template) at the zone position pos, turned direction;
    /// one of the actor's template stands for the actor.
    /// </summary>
    public void AddStoryObject(int templateId, Vector2 pos, float direction, uint id, Action<CGUnit> onAdded)
    {
        UnitInfo info = TianyuBattleManager.Templates.getUnit(templateId);
        if (info == null || TianyuBattle.Instance == null)
        {
            Debugger.LogWarning("story object " + id + ": no unit template " + templateId);
            return;
        }
        if (templateId == UserDatas.ActorTemplateID)
        {
            mStoryActors.Add(id);
        }
        TianyuBattle.Instance.AddCGUnit(id, info.Clone() as UnitInfo, info.Name, pos.x, pos.y, direction, 0, false);
        mStoryObjects.Add(id);
        if (onAdded != null)
        {
            onAdded(TianyuBattle.Instance.GetCGUnit(id));
        }
    }

    public bool isStoryActor(uint objectId)
    {
        return mStoryActors.Contains(objectId);
    }

    public void RemoveAllStoryObject()
    {
        if (TianyuBattle.Instance != null)
        {
            foreach (uint id in mStoryObjects)
            {
                TianyuBattle.Instance.RemoveCGUnit(id, false);
            }
        }
        mStoryObjects.Clear();
        mStoryActors.Clear();
    }

    /// <summary>
    /// Plays the unit's animation after delay seconds; onEnd when it has played once. False while
    /// the unit or its model is not there (the step tries again).
    /// </summary>
    public bool PlayAnimation(uint unitId, string name, Action onEnd, float delay, WrapMode mode)
    {
        AssetCellUnit unit = GetStoryUnit(unitId);
        if (unit == null || !unit.IsModelInited())
        {
            return false;
        }
        After(delay, () =>
        {
            unit.PlayAnim(name, true, mode);
            After(unit.GetAnimLength(name), onEnd);
        });
        return true;
    }

    public void ActorPlayAnimation(string name, WrapMode mode)
    {
        if (TianyuBattle.Instance != null && TianyuBattle.Instance.Actor != null)
        {
            TianyuBattle.Instance.Actor.PlayAnim(name, true, mode);
        }
    }

    /// <summary>Walks the unit to the zone position target (x, y, height z) at speed a second, playing act; then onArrived.</summary>
    public void MoveUnitToPos(uint unitId, Vector3 target, string act, float speed, UnitMoveOK onArrived)
    {
        AssetCellUnit unit = GetStoryUnit(unitId);
        if (unit == null)
        {
            Debugger.LogWarning("story: no unit " + unitId + " to move");
            onArrived();
            return;
        }
        mMoves.RemoveAll(m => m.Unit == unit);
        unit.PlayAnim(act, true, WrapMode.Loop);
        mMoves.Add(new UnitMove { Unit = unit, Target = BattleCamera.ZoneToWorld(target.x, target.y, target.z), Speed = speed, OnArrived = onArrived });
    }

    private void UpdateMove(UnitMove move, float seconds)
    {
        Vector3 offset = move.Target - move.Unit.Position;
        float step = move.Speed * seconds;
        if (move.Unit.IsDisposed || move.Speed <= 0 || offset.magnitude <= step)
        {
            mMoves.Remove(move);
            if (!move.Unit.IsDisposed)
            {
                move.Unit.SetPosition(move.Target);
                move.Unit.PlayAnim(IDLE_ANIM, true, WrapMode.Loop);
            }
            move.OnArrived();
            return;
        }
        move.Unit.SetDirection(Quaternion.LookRotation(new Vector3(offset.x, 0, offset.z), Vector3.up));
        move.Unit.SetPosition(move.Unit.Position + offset.normalized * step);
    }

    #endregion

    #region camera

    private BattleCamera BattleCamera
    {
        get { return CameraManager.Instance.BattleCamera; }
    }

    /// <summary>Moves the camera to look at the zone position target in time seconds.</summary>
    public void MoveCamera(Vector2 target, Action onMoved, float time, uTools.EaseType ease)
    {
        BattleCamera.MoveTo(null, BattleCamera.ZoneToWorld(target.x, target.y), Vector3.zero, BattleCamera.Distance, BattleCamera.Yaw, time, onMoved);
    }

    /// <summary>Moves the camera from the actor to the unit in time seconds.</summary>
    public void MoveFromActor(uint unitId, Action onMoved, float time, uTools.EaseType ease)
    {
        CameraFaceToUnit(unitId, BattleCamera.Distance, Vector3.zero, new Vector3(0, BattleCamera.Yaw, 0), onMoved, time, ease);
    }

    /// <summary>Looks at the unit (plus offset) from distance, turned eulerAngle.y, in time seconds.</summary>
    public void CameraFaceToUnit(uint unitId, float distance, Vector3 offset, Vector3 eulerAngle, Action onMoved, float time, uTools.EaseType ease)
    {
        AssetCellUnit unit = GetStoryUnit(unitId);
        if (unit == null)
        {
            Debugger.LogWarning("story: no unit " + unitId + " for the camera");
            onMoved();
            return;
        }
        BattleCamera.MoveTo(unit, null, offset, distance, eulerAngle.y, time, onMoved);
    }

    /// <summary>
    /// Travels the camera at speed a second to the unit's part (plus offset), ending at distance
    /// view.x (0: as it is) turned view.y; the way is straight (the scene has no paths to find).
    /// </summary>
    public void CameraPath2Unit(uint unitId, string part, Vector3 offset, Action onMoved, float speed, Vector2 view, bool findPath)
    {
        AssetCellUnit unit = GetStoryUnit(unitId);
        if (unit == null)
        {
            Debugger.LogWarning("story: no unit " + unitId + " for the camera");
            onMoved();
            return;
        }
        TianyuAICell cell = unit as TianyuAICell;
        GameObject attach = cell != null && !string.IsNullOrEmpty(part) ? cell.FindAttach(part) : null;
        if (attach != null)
        {
            offset = offset + attach.transform.position - unit.Position;
        }
        float way = Vector3.Distance(BattleCamera.transform.position, unit.Position + offset);
        BattleCamera.MoveTo(unit, null, offset, view.x > 0 ? view.x : BattleCamera.Distance, view.y, speed > 0 ? way / speed : 0, onMoved);
    }

    /// <summary>Turns the camera angle degrees around its focus at speed degrees a second.</summary>
    public void CameraRotateAround(float angle, float speed, Action onMoved)
    {
        BattleCamera.Turn(BattleCamera.Distance, BattleCamera.Yaw + angle, speed > 0 ? Mathf.Abs(angle) / speed : 0, onMoved);
    }

    public void CameraLockUnit(uint objectId)
    {
        AssetCellUnit unit = GetStoryUnit(objectId);
        if (unit != null)
        {
            BattleCamera.MoveTo(unit, null, Vector3.zero, BattleCamera.Distance, BattleCamera.Yaw, 0, null);
        }
    }

    public void CameraShake(float rate, float time)
    {
        BattleCamera.Shake(rate, time);
    }

    #endregion

    #region effects and the scene's objects

    /// <summary>Plays the effect at the zone position pos turned eulerAngle, kept under key; a time above 0 removes it after that.</summary>
    public void PlayEffect(int key, Vector2 pos, Vector3 eulerAngle, string name, float time)
    {
        RemoveEffectByKey(key);
        int id = mEffectPlayer.PlayEffect(new LaunchEffect { Name = name }, null, BattleCamera.ZoneToWorld(pos.x, pos.y), eulerAngle);
        if (id < 0)
        {
            return;
        }
        mEffects[key] = id;
        if (time > 0)
        {
            After(time, () =>
            {
                int playing;
                if (mEffects.TryGetValue(key, out playing) && playing == id)
                {
                    RemoveEffectByKey(key);
                }
            });
        }
    }

    public void RemoveEffectByKey(int key)
    {
        int id;
        if (mEffects.TryGetValue(key, out id))
        {
            mEffects.Remove(key);
            mEffectPlayer.StopEffect(id);
        }
    }

    public void RemoveAllEffect()
    {
        mEffects.Clear();
        mEffectPlayer.ClearEffect();
    }

    /// <summary>The map's object of that name (the scene's own effects and cameras).</summary>
    private static GameObject FindInMap(string name)
    {
        GameObject map = GameObject.Find(BattleLoader.MAP_NODE);
        if (map != null)
        {
            foreach (Transform t in map.GetComponentsInChildren<Transform>(true))
            {
                if (t.gameObject.name == name)
                {
                    return t.gameObject;
                }
            }
        }
        return null;
    }

    /// <summary>Shows the map's effect of that name; onEnd after duration seconds.</summary>
    public void PlaySceneEffect(string key, float duration, Action onEnd)
    {
        GameObject effect = FindInMap(key);
        if (effect == null)
        {
            Debugger.LogWarning("story: the map has no scene effect " + key);
            onEnd();
            return;
        }
        effect.SetActive(true);
        After(duration, onEnd);
    }

    /// <summary>
    /// Looks through the map's camera of that name instead of the battle camera; onEnd after
    /// duration seconds. False while the map has no such camera.
    /// </summary>
    public bool PlaySceneCamera(string key, float duration, Action onEnd)
    {
        GameObject sceneCamera = FindInMap(key);
        if (sceneCamera == null)
        {
            return false;
        }
        ResetSceneCamera();
        BattleCamera.gameObject.SetActive(false);
        sceneCamera.SetActive(true);
        mSceneCamera = sceneCamera;
        After(duration, onEnd);
        return true;
    }

    /// <summary>Back from the map's camera to the battle camera.</summary>
    public void ResetSceneCamera()
    {
        if (mSceneCamera != null)
        {
            mSceneCamera.SetActive(false);
            mSceneCamera = null;
            BattleCamera.gameObject.SetActive(true);
        }
    }

    #endregion

    /// <summary>Forgets what the story started (the scene is left).</summary>
    public void Clear()
    {
        mTimed.Clear();
        mMoves.Clear();
        mStoryUnits.Clear();
        mStoryObjects.Clear();
        mStoryActors.Clear();
        RemoveAllEffect();
        mSceneCamera = null;
    }

    /// <summary>Clears and lets the manager go (the game is left).</summary>
    public void Release()
    {
        Clear();
        if (gInstance == this)
        {
            gInstance = null;
        }
    }
}
