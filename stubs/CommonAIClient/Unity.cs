// Stand-in for the maker's zone client library, Unity side (CommonAIClient.Unity.Battle,
// CommonAIClient.Unity.Utils): the battle factory, the display cells
// that hold a unit's model, parts and animation state, the effect player, animation sequences and
// the zone/Unity coordinate helpers; ComAIEffectPlayer and AnimDataExt stand in the global
// namespace, where their callers find them. Nothing is drawn: models, effects and animations only hold
// the values they are given (as the Unity stand-in does); see README.
using System;
using System.Collections.Generic;
using CommonAI.Zone;
using CommonAIClient.Unity.Utils;
using UnityEngine;

namespace CommonAIClient.Unity.Utils
{
    /// <summary>
    /// Zone and Unity coordinates: zone (x, y) is the ground plane, with y running the other way
    /// from Unity's z (Unity z = totalHeight - zone y); zone z is the height (Unity y). The ground
    /// is flat at height 0 (there is no navigation mesh).
    /// </summary>
    public static class Extensions
    {
        public static Vector3 ZonePos2NavPos(float totalHeight, float x, float y, float z = 0)
        {
            return new Vector3(x, z, totalHeight - y);
        }

        public static Vector3 ZonePos2NavPos(this Vector2 zonePos, float totalHeight)
        {
            return ZonePos2NavPos(totalHeight, zonePos.x, zonePos.y);
        }

        public static Vector2 UnityPos2ZonePos(float totalHeight, Vector3 pos)
        {
            return new Vector2(pos.x, totalHeight - pos.z);
        }

        /// <summary>The point on the ground below (or above) a position.</summary>
        public static Vector3 NavRayHit(this Vector3 pos)
        {
            return new Vector3(pos.x, 0, pos.z);
        }

        public static bool IsNaN(this Vector3 v)
        {
            return float.IsNaN(v.x) || float.IsNaN(v.y) || float.IsNaN(v.z);
        }

        public static bool IsNaN(this Quaternion q)
        {
            return float.IsNaN(q.x) || float.IsNaN(q.y) || float.IsNaN(q.z) || float.IsNaN(q.w);
        }

        /// <summary>Puts the object under parent, keeping its local placement.</summary>
        public static void ParentRoot(this GameObject obj, GameObject parent)
        {
            obj.transform.SetParent(parent != null ? parent.transform : null, false);
        }

        public static Vector3 Position(this GameObject obj)
        {
            return obj.transform.position;
        }

        public static void Position(this GameObject obj, Vector3 pos)
        {
            obj.transform.position = pos;
        }

        public static void Rotation(this GameObject obj, Quaternion rot)
        {
            obj.transform.rotation = rot;
        }

        public static Vector3 Forward(this GameObject obj)
        {
            return obj.transform.rotation * Vector3.forward;
        }

        public static void Forward(this GameObject obj, Vector3 forward)
        {
            obj.transform.rotation = Quaternion.LookRotation(forward, Vector3.up);
        }

        public static void LookAt(this GameObject obj, Vector3 target, Vector3 up)
        {
            obj.transform.LookAt(target);
        }

        public static void LookAt(this GameObject obj, Transform target)
        {
            obj.transform.LookAt(target.position);
        }
    }

    /// <summary>A sound the battle plays in a loop until it is stopped.</summary>
    public class Audio
    {
        public bool IsPlaying { get; internal set; }
    }
}

namespace CommonAIClient.Unity.Battle
{
    /// <summary>A named attach point of a unit, bound to the model's node of that name once the model is in.</summary>
    public class DummyNode : MonoBehaviour
    {
        public string Name { get; private set; }
        public GameObject Target { get; private set; }

        public void Init(string name, GameObject target)
        {
            Name = name;
            Target = target;
            if (target != null)
            {
                transform.position = target.transform.position;
            }
        }
    }

    /// <summary>A model, avatar part or effect of the battle's 3D scene.</summary>
    public class DisplayCell : IDisposable
    {
        public GameObject ObjectRoot { get; private set; }
        public bool IsDisposed { get; private set; }

        public DisplayCell(GameObject parent, string name)
        {
            ObjectRoot = new GameObject(name);
            if (parent != null)
            {
                ObjectRoot.ParentRoot(parent);
            }
        }

        public void Parent(GameObject parent)
        {
            ObjectRoot.ParentRoot(parent);
        }

        public bool activeSelf
        {
            get { return ObjectRoot.activeSelf; }
            set { ObjectRoot.SetActive(value); }
        }

        public void Dispose()
        {
            if (!IsDisposed)
            {
                IsDisposed = true;
                OnDispose();
                GameObject.Destroy(ObjectRoot);
            }
        }

        protected virtual void OnDispose()
        {
        }
    }

    /// <summary>
    /// A unit's model with its parts (other cells hung on its attach points) and what it is asked
    /// to play. There are no clips: every animation a loaded model is asked for is taken as one
    /// second long (AnimLengthSEC), and it plays by itself on the engine's clock (Time), as a
    /// model's animation does.
    /// </summary>
    public partial class RenderUnit : DisplayCell
    {
        public const float AnimLengthSEC = 1f;

        private readonly Dictionary<string, DisplayCell> mParts = new Dictionary<string, DisplayCell>();
        private GameObject mModel;
        private float mAnimStart;
        private float mHeldAt;

        public string FileName { get; private set; }
        public string CurrentAnim { get; private set; }
        public WrapMode CurrentWrapMode { get; private set; }
        public float AnimSpeed { get; private set; }
        public bool IsRenderEnabled { get; private set; }
        public bool IsAnimStopped { get; private set; }
        public string MatColor { get; private set; }
        /// <summary>Seconds left of the red flash (BianHong).</summary>
        public float RedTime { get; private set; }
        public bool IsClickedDown { get; private set; }
        public AnimationCullingType CullingType { get; private set; }

        public RenderUnit(GameObject parent, string name) : base(parent, name)
        {
            IsRenderEnabled = true;
            AnimSpeed = 1;
        }

        public GameObject Model
        {
            get { return mModel; }
        }

        /// <summary>Shows this model (a loaded instance); the model shown before goes.</summary>
        public void SetModel(GameObject model, string fileName)
        {
            if (mModel != null && mModel != model)
            {
                GameObject.Destroy(mModel);
            }
            mModel = model;
            FileName = fileName;
            if (model != null)
            {
                model.ParentRoot(ObjectRoot);
                model.SetActive(IsRenderEnabled);
            }
        }

        /// <summary>The model's node of that name (any case), or null.</summary>
        public GameObject GetDummyNode(string name)
        {
            if (mModel == null)
            {
                return null;
            }
            foreach (Transform t in mModel.GetComponentsInChildren<Transform>(true))
            {
                if (string.Equals(t.gameObject.name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        /// <summary>Hangs a part on an attach point (a new cell when none is given) and returns it.</summary>
        public DisplayCell AttachPart(string dummyName, string partName, DisplayCell part = null)
        {
            DetachPart(dummyName);
            GameObject node = GetDummyNode(dummyName);
            if (part == null)
            {
                part = new RenderUnit(node ?? ObjectRoot, partName);
            }
            else
            {
                part.Parent(node ?? ObjectRoot);
            }
            mParts[dummyName] = part;
            return part;
        }

        public DisplayCell GetPart(string dummyName)
        {
            DisplayCell part;
            return mParts.TryGetValue(dummyName, out part) ? part : null;
        }

        public void DetachPart(string dummyName)
        {
            DisplayCell part;
            if (mParts.TryGetValue(dummyName, out part))
            {
                mParts.Remove(dummyName);
                part.Dispose();
            }
        }

        public bool HasAnim(string name)
        {
            return mModel != null && !string.IsNullOrEmpty(name);
        }

        public float GetAnimLength(string name)
        {
            return HasAnim(name) ? AnimLengthSEC : 0f;
        }

        public bool PlayAnim(string name, bool crossFade, WrapMode wrapMode = WrapMode.Loop, float speed = 1f)
        {
            CurrentAnim = name;
            CurrentWrapMode = wrapMode;
            AnimSpeed = speed;
            mAnimStart = Time.time;
            IsAnimStopped = false;
            return HasAnim(name);
        }

        public bool IsAnimPlaying(string name)
        {
            if (CurrentAnim != name || mModel == null)
            {
                return false;
            }
            float played = (IsAnimStopped ? mHeldAt : Time.time) - mAnimStart;
            return CurrentWrapMode == WrapMode.Loop || played * AnimSpeed < AnimLengthSEC;
        }

        public void StopAnim(string name)
        {
            if (CurrentAnim == name)
            {
                CurrentAnim = null;
            }
        }

        /// <summary>Holds the animation (the frame of a hit); resumeActionFrame lets it go on.</summary>
        public void stopActionFrame(float seconds)
        {
            if (!IsAnimStopped)
            {
                IsAnimStopped = true;
                mHeldAt = Time.time;
            }
        }

        public void resumeActionFrame()
        {
            if (IsAnimStopped)
            {
                IsAnimStopped = false;
                mAnimStart += Time.time - mHeldAt;
            }
        }

        public void Update(float deltaTime)
        {
            RedTime = Math.Max(0, RedTime - deltaTime);
        }

        public void EnableRender(bool enable)
        {
            IsRenderEnabled = enable;
            if (mModel != null)
            {
                mModel.SetActive(enable);
            }
        }

        public void SetLayer(int layer)
        {
            foreach (Transform t in ObjectRoot.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.layer = layer;
            }
        }

        public void SetMatColor(string color)
        {
            MatColor = color;
        }

        /// <summary>Flashes the model red for a while.</summary>
        public void BianHong(float seconds)
        {
            RedTime = seconds;
        }

        public void ClickDownNPC()
        {
            IsClickedDown = true;
        }

        public void ClickUpNPC()
        {
            IsClickedDown = false;
        }

        public void SetAnimationCullingType(AnimationCullingType type)
        {
            CullingType = type;
        }

        protected override void OnDispose()
        {
            foreach (DisplayCell part in mParts.Values)
            {
                part.Dispose();
            }
            mParts.Clear();
            mModel = null;
        }
    }

    /// <summary>How a unit's model and parts are loaded (AttachLoadInfo: a part file, its attach point and colour).</summary>
    public class AttachLoadInfo
    {
        public string fileName;
        public string dummy;
        public string fileColor;
    }

    /// <summary>Stops the battle's looping sounds.</summary>
    public class SoundAdapter
    {
        public void StopSoundLoop(Audio audio)
        {
            if (audio != null)
            {
                audio.IsPlaying = false;
            }
        }
    }

    /// <summary>
    /// Makes the battle's display cells and holds the loaders. The game's factory derives from it;
    /// making one makes it the Instance.
    /// </summary>
    public partial class BattleFactory
    {
        public static BattleFactory Instance { get; private set; }

        public SoundAdapter SoundAdapter { get; private set; }

        public BattleFactory()
        {
            SoundAdapter = new SoundAdapter();
            Instance = this;
        }

        public virtual DisplayCell CreateDisplayCell(GameObject parent, string name)
        {
            return new RenderUnit(parent, name);
        }

        public virtual void Update(float deltaTime)
        {
        }
    }

    /// <summary>
    /// A queue of animations played one after another; the game's sequence (SeqAnimExt) says when
    /// to move on. PlayAnim is how it plays one.
    /// </summary>
    public class SeqAnim : IDisposable
    {
        protected readonly List<AnimDataExt> mSeqAnim = new List<AnimDataExt>();
        protected float mDuration;
        protected bool mDisposed;

        public Func<string, bool, WrapMode, float, bool> PlayAnim;

        public void AddAnim(AnimDataExt data)
        {
            mSeqAnim.Add(data);
        }

        public void Update(float deltaTime)
        {
            if (!mDisposed)
            {
                OnUpdate(deltaTime);
            }
        }

        public void Dispose()
        {
            if (!mDisposed)
            {
                mDisposed = true;
                OnDispose();
            }
        }

        protected virtual void OnUpdate(float deltaTime)
        {
        }

        protected virtual void OnDispose()
        {
        }
    }

    /// <summary>Moves a missile from a start point to its target (a transform it follows, or a fixed point).</summary>
    public class MoveHelper
    {
        private Vector3 mPos;
        private Vector3 mEnd;
        private float mSpeed;

        public Transform EndTrans { get; private set; }

        public void Init(Vector3 start, Vector3 end, Transform endTrans, float speedSEC)
        {
            mPos = start;
            mEnd = end;
            EndTrans = endTrans;
            mSpeed = speedSEC;
        }

        /// <summary>The missile's position after this frame.</summary>
        public Vector3 Update()
        {
            Vector3 end = EndTrans != null ? EndTrans.position : mEnd;
            Vector3 offset = end - mPos;
            float step = mSpeed * Time.deltaTime;
            mPos = offset.magnitude <= step ? end : mPos + offset.normalized * step;
            return mPos;
        }
    }

    /// <summary>A beam's joint between two points (the launcher's and the target's attach points).</summary>
    public class DampingJoint : MonoBehaviour
    {
        public Transform From { get; private set; }
        public Transform To { get; private set; }

        public void Hook(Transform from, Transform to)
        {
            From = from;
            To = to;
        }
    }
}

/// <summary>
/// Plays effects (a placeholder object per effect, placed where it is asked) and keeps them by
/// ID until they are stopped; buff effects are kept apart from the others. The owner (the unit
/// the effect is for) is only kept.
/// </summary>
public class ComAIEffectPlayer : IDisposable
{
    private class Playing
    {
        public LaunchEffect Effect;
        public GameObject Object;
        public object Owner;
        public bool IsBuff;
    }

    private readonly Dictionary<int, Playing> mPlaying = new Dictionary<int, Playing>();
    private Action<GameObject> mRemoveBefore;
    private int mNextID = 1;

    public object Root { get; private set; }

    public ComAIEffectPlayer(object root)
    {
        Root = root;
    }

    /// <summary>Called with an effect's object before the effect is removed.</summary>
    public void setRemoveBeforeHandle(Action<GameObject> handler)
    {
        mRemoveBefore = handler;
    }

    public int PlayEffect(LaunchEffect effect, object owner, Vector3 pos, Vector3 rotation, uint senderId = 0, bool randomPos = false, bool isBuff = false)
    {
        if (effect == null || string.IsNullOrEmpty(effect.Name))
        {
            return -1;
        }
        GameObject obj = new GameObject(effect.Name);
        obj.transform.position = pos;
        obj.transform.eulerAngles = rotation;
        int id = mNextID++;
        mPlaying[id] = new Playing { Effect = effect, Object = obj, Owner = owner, IsBuff = isBuff };
        return id;
    }

    public int PlayEffect(LaunchEffect effect, object owner, Vector3 pos, bool randomPos = false, bool isBuff = false, uint senderId = 0)
    {
        return PlayEffect(effect, owner, pos, Vector3.zero, senderId, randomPos, isBuff);
    }

    public GameObject GetBuffObject(int id)
    {
        Playing p;
        return mPlaying.TryGetValue(id, out p) && p.IsBuff ? p.Object : null;
    }

    /// <summary>Starts a buff effect over (its object shown again).</summary>
    public void ResetBuffEffect(int id)
    {
        Playing p;
        if (mPlaying.TryGetValue(id, out p) && p.IsBuff)
        {
            p.Object.SetActive(true);
        }
    }

    public void StopEffect(int id)
    {
        Remove(id, false);
    }

    public void StopBuffEffect(int id)
    {
        Remove(id, true);
    }

    public void ClearEffect()
    {
        Clear(false);
    }

    public void ClearBuffEffect()
    {
        Clear(true);
    }

    public void Dispose()
    {
        Clear(false);
        Clear(true);
    }

    private void Clear(bool buffs)
    {
        foreach (int id in new List<int>(mPlaying.Keys))
        {
            Remove(id, buffs);
        }
    }

    private void Remove(int id, bool buff)
    {
        Playing p;
        if (mPlaying.TryGetValue(id, out p) && p.IsBuff == buff)
        {
            if (mRemoveBefore != null)
            {
                mRemoveBefore(p.Object);
            }
            mPlaying.Remove(id);
            GameObject.Destroy(p.Object);
        }
    }
}

/// <summary>One entry of an animation sequence (SeqAnim): the clip and how to play it.</summary>
public class AnimDataExt
{
    public string name;
    public float duration;
    public bool crossFade;
    public WrapMode wrapMode = WrapMode.Loop;
    public float speed = 1f;

    public void Reset()
    {
        name = null;
        duration = 0;
        crossFade = false;
        wrapMode = WrapMode.Loop;
        speed = 1f;
    }
}
