/*
 * Story actions that a StoryPlayer drives: each one hands its work to BattleStoryManager or the UI
 * manager and calls SetComplete when it is done. Most finish in OnStart right after issuing their
 * command. PlayAnimation instead polls in OnUpdate until its unit is ready, and it finishes only
 * from the animation callback. Wait finishes after a tick count, after another action ends, or
 * when the player has no running actions; a timed Wait also locks the npc UI, which SetComplete
 * unlocks.
 */
using UnityEngine;
using Assets.Scripts.Game.Story.Action;


namespace Assets.Scripts.Game.Story.Action
{
    public class PlayAnimation : StoryAction
    {
        public uint unitId = 0;
        /// <summary>
        /// Parsed with Enum.Parse into WrapMode, so it may hold an enum name or its numeric value;
        /// an unknown string throws when the action runs.
        /// </summary>
        public string mode = "1";
        public string AnimtionName;
        public float delay = 0;
        public bool mShowOut = false;

        /// <summary>
        /// Set only when BattleStoryManager reports that the animation started; while it is false,
        /// OnUpdate retries every frame.
        /// </summary>
        private bool isPlayed = false;

        public PlayAnimation()
        {

        }

        public override void Reset()
        {
            base.Reset();
            isPlayed = false;
        }

        /// <summary>
        /// Waits for both the battle instance and a unit whose model is loaded. If PlayAnimation
        /// returns false, the layer change and spawn effect are repeated on the next try. The
        /// action ends only through AnimationOK, not here.
        /// </summary>
        public override void OnUpdate(StoryPlayer sp)
        {
            if (isPlayed == false && TianyuBattle.Instance != null)
            {
                CGUnit unit = TianyuBattle.Instance.GetCGUnit(unitId);
                if (unit != null && unit.IsModelInited())
                {
                    isPlayed = BattleStoryManager.GetInstance().PlayAnimation(unitId, AnimtionName, AnimationOK, delay,
                        (WrapMode)System.Enum.Parse(typeof(WrapMode), mode));
                    unit.SetLayer((int)TianyuCommon.Scene.TianyuRenderLayer.LAYER_3D_ACTOR_OTHER_PLAYER);
                    // The spawn effect plays only when it was asked for, the unit has one, and its
                    // properties mark no special birth animation.
                    if (mShowOut && unit.Info.SpawnEffect != null
                        && (unit.Info.Properties as TianyuCommon.Plugins.TianyuUnitProperties).SpecialAnimation_Birth == 0)
                        unit.PlayEffect(unit.Info.SpawnEffect);
                }
            }
        }

        private void AnimationOK()
        {
            SetComplete();
        }
    }


    public class ActorPlayAnimation : StoryAction
    {
        //  设置播放动画
        public string animName;//动画名称
        public string mode = "1";

        public ActorPlayAnimation()
        {

        }
        public override void OnStart(StoryPlayer sp)
        {
            BattleStoryManager.GetInstance().ActorPlayAnimation(animName, (WrapMode)System.Enum.Parse(typeof(WrapMode), mode));
            SetComplete();  //不能等动画播放完，因为循环动画永远都播不完的。
        }
    }



    public class PlayEffect : StoryAction
    {
        public int key;
        public Vector2 pos;
        public string name;
        public Vector3 eulerAngle;
        public float time;

        public PlayEffect()
        {
        }

        public override void OnStart(StoryPlayer sp)
        {
            BattleStoryManager.GetInstance().PlayEffect(key, pos, eulerAngle, name, time);
            SetComplete();
        }
    }

    public class RemoveEffectByKey : StoryAction
    {
        public int key;

        public RemoveEffectByKey()
        {

        }
        public override void OnStart(StoryPlayer sp)
        {
            BattleStoryManager.GetInstance().RemoveEffectByKey(key);
            SetComplete();
        }
    }

    public class RemoveAllEffect : StoryAction
    {
        public RemoveAllEffect()
        {

        }
        public override void OnStart(StoryPlayer sp)
        {
            BattleStoryManager.GetInstance().RemoveAllEffect();
            SetComplete();
        }
    }

    public class Wait : StoryAction
    {
        private const int Time = 0;
        private const int Action = 1;
        private const int All = 2;

        private int _type;

        private uint _time;

        private StoryAction _action;

        public Wait()
        {

        }

        /// <summary>
        /// 新版等待指令
        /// </summary>
        /// <param name="time">时间</param>
        /// <param name="action">等待的动作</param>
        /// <param name="all">等待线程内所有动作</param>
        public Wait(float time, StoryAction action, bool all)
        {
            // Converts milliseconds to update ticks at 30 per second: 500 ms gives 15. Fractions
            // are truncated, so 33 ms gives 0 while 34 ms gives 1.
            _time = (uint)(time / 1000F * 30);
            _action = action;

            // A positive time wins over an action, which wins over all. If none applies, _type
            // keeps its default 0, which is Time with zero ticks.
            if (_time > 0)
                _type = Time;
            else if (_action != null)
                _type = Action;
            else if (all)
                _type = All;
        }

        public void init(float time, StoryAction action, bool all)
        {
            _time = (uint)(time / 1000F * 30);
            _action = action;

            // Makes the same choice as the constructor, with Time set explicitly as the fallback.
            if (_time > 0)
                _type = Time;
            else if (_action != null)
                _type = Action;
            else if (all)
                _type = All;
            else
                _type = Time;
        }
        public override void OnStart(StoryPlayer sp)
        {

            // Only timed waits disable the npc UI; SetComplete turns it back on whichever type
            // ends.
            if (_type == Time)
            {
                CommonUnity3D.UGUI.DisplayNode ui = NewUGuiManger.Instance.GetUIByName("kung_fox/ui_npc.gui.xml");

                if (ui != null)
                {
                    ui.IsInteractive = false;
                    ui.EnableChildren = false;
                }
            }

        }



        public override void OnUpdate(StoryPlayer sp)
        {
            switch (_type)
            {
                case Time:
                    // Counts down one tick per update and completes on the update after reaching
                    // zero, so 15 ticks end on the 16th update.
                    if (_time == 0)
                        SetComplete();
                    else
                        _time--;
                    break;
                case Action:
                    if (_action.IsEnd()) SetComplete();
                    break;
                case All:
                    if (sp.GetRunningActionCount() == 0)
                        SetComplete();
                    break;
                default:
                    Debugger.Log("invalid type.");
                    break;
            }
        }

        /// <summary>
        /// Re-enables the npc UI before marking the action complete, whichever wait type ended.
        /// </summary>
        public override void SetComplete()
        {
            CommonUnity3D.UGUI.DisplayNode ui = NewUGuiManger.Instance.GetUIByName("kung_fox/ui_npc.gui.xml");

            if (ui != null)
            {
                ui.IsInteractive = true;
                ui.EnableChildren = true;
            }
            base.SetComplete();
        }
    }


}
