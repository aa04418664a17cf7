// Stand-in for the maker's UI library on Unity (CommonUnity3D.UGUIAction): timed actions on a node
// (fade, move, scale, delay). DisplayNode.AddAction runs one in the frame loop: from the node's values
// when it starts to its targets over Duration seconds of Time.deltaTime, then ActionFinishCallBack is
// called. See README.
using UnityEngine;

namespace CommonUnity3D.UGUIAction
{
    /// <summary>What an action works on (a DisplayNode).</summary>
    public interface IActionCompment
    {
        float Alpha { get; set; }
        Vector2 Position2D { get; set; }
        Vector2 Scale { get; set; }
    }

    public abstract class ActionBase
    {
        public delegate void ActionFinishHandler(IActionCompment sender);

        float mElapsed;
        bool mStarted;

        /// <summary>Seconds from start to end.</summary>
        public float Duration { get; set; }

        public ActionFinishHandler ActionFinishCallBack { get; set; }

        /// <summary>Advances by dt seconds; true once the action has reached its end.</summary>
        internal bool Step(IActionCompment target, float dt)
        {
            if (!mStarted)
            {
                mStarted = true;
                OnStart(target);
            }
            mElapsed += dt;
            float t = Duration <= 0 ? 1 : Mathf.Clamp01(mElapsed / Duration);
            OnUpdate(target, t);
            return t >= 1;
        }

        protected virtual void OnStart(IActionCompment target)
        {
        }

        /// <summary>Applies the action at t (0 at the start, 1 at the end).</summary>
        protected virtual void OnUpdate(IActionCompment target, float t)
        {
        }

        protected static float Lerp(float from, float to, float t)
        {
            return from + (to - from) * t;
        }
    }

    public class FadeAction : ActionBase
    {
        float mFrom;

        public float TargetAlpha { get; set; }

        protected override void OnStart(IActionCompment target)
        {
            mFrom = target.Alpha;
        }

        protected override void OnUpdate(IActionCompment target, float t)
        {
            target.Alpha = Lerp(mFrom, TargetAlpha, t);
        }
    }

    public class MoveAction : ActionBase
    {
        Vector2 mFrom;

        public float TargetX { get; set; }
        public float TargetY { get; set; }

        protected override void OnStart(IActionCompment target)
        {
            mFrom = target.Position2D;
        }

        protected override void OnUpdate(IActionCompment target, float t)
        {
            target.Position2D = new Vector2(Lerp(mFrom.x, TargetX, t), Lerp(mFrom.y, TargetY, t));
        }
    }

    /// <summary>Scales to ScaleX/ScaleY; PlayMode is held.</summary>
    public class ScaleAction : ActionBase
    {
        Vector2 mFrom;

        public float ScaleX { get; set; } = 1;
        public float ScaleY { get; set; } = 1;
        public int PlayMode { get; set; }

        protected override void OnStart(IActionCompment target)
        {
            mFrom = target.Scale;
        }

        protected override void OnUpdate(IActionCompment target, float t)
        {
            target.Scale = new Vector2(Lerp(mFrom.x, ScaleX, t), Lerp(mFrom.y, ScaleY, t));
        }
    }

    /// <summary>Waits for Duration seconds.</summary>
    public class DelayAction : ActionBase
    {
    }
}
