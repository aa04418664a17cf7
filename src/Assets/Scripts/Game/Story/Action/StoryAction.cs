/*
 * StoryAction is the base for story script steps. A step marks itself done through SetComplete,
 * and the player checks that through IsEnd. Instances are recycled through static per-type pools:
 * PopStoryAction takes an instance or creates one and clears its ended flag, and PushStroyAction
 * returns it and nulls the caller's reference. The subclasses switch the talk state, format and
 * send dialogue to Lua, play sounds, move units, and show or hide the black border, black screen
 * and screen text UIs. Actions that must wait do not finish in OnStart; they hand themselves or
 * SetComplete to a UI or manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Debuger;
using Ghost.Utils;
using LuaInterface;

namespace Assets.Scripts.Game.Story.Action
{
    public class StoryAction
    {
        /// <summary>
        /// Keyed by the full type name, so each concrete subclass has its own queue; being static,
        /// the pools are shared by every caller.
        /// </summary>
        private static Dictionary<string, ObjectPool<StoryAction>> gActionPools = new Dictionary<string, ObjectPool<StoryAction>>();
        public static T PopStoryAction<T>() where T : StoryAction, new()
        {
            ObjectPool<StoryAction> pool;
            // The first pop of a type creates its pool.
            if (!gActionPools.TryGetValue(typeof(T).ToString(),out pool))
            {
                pool = new ObjectPool<StoryAction>();
                gActionPools.Add(typeof(T).ToString(), pool);
            }
            // An empty pool gets a fresh instance, so this method never hands out a reused object
            // it does not have. Since pools are keyed by type name, the dequeued object is a T and
            // the as-cast keeps it.
            if (pool.Count() == 0)
            {
                pool.Enqueue(new T());
            }
            T act = pool.Dequeue() as T;
            // Reset only clears _isEnded; the public parameter fields and any private state of a
            // reused instance keep their old values, so callers set the fields after popping.
            act.Reset();
            return act;
        }

        /// <summary>
        /// The key is the runtime type, so an action pushed through a StoryAction reference goes
        /// back to its own subclass pool. The ref parameter lets the method null the caller's
        /// variable.
        /// </summary>
        public static void PushStroyAction(ref StoryAction act)
        {
            ObjectPool<StoryAction> pool;
            if (!gActionPools.TryGetValue(act.GetType().ToString(), out pool))
            {
                pool = new ObjectPool<StoryAction>();
                gActionPools.Add(act.GetType().ToString(), pool);
            }

            pool.Enqueue(act);
            act = null;
        }

        public StoryAction() { }

        /// <summary>
        /// Protected so subclasses such as TalkStart and TalkEnd can set it directly instead of
        /// calling SetComplete.
        /// </summary>
        protected bool _isEnded;

        public virtual void OnLoad(StoryPlayer sp) { }

        public virtual void OnUpdate(StoryPlayer sp) { }

        public virtual void OnStart(StoryPlayer sp) { }

        public virtual void OnStop(StoryPlayer sp) { }

        public virtual void SetComplete() { _isEnded = true; }

        public virtual void Reset() { _isEnded = false; }

        public virtual bool IsEnd() { return _isEnded; }

        /// <summary>
        /// Disposing only marks the action as ended.
        /// </summary>
        public virtual void Dispose() { SetComplete(); }
    }

    public class TalkStart : StoryAction
    {
        public override void OnStart(StoryPlayer sp)
        {
            // Turns the player's script state on before entering the story; the action finishes in
            // the same call.
            sp.SetScriptState(true);
            sp.StoryHandler.EnterStory();
            _isEnded = true;
        }

    }

    public class TalkEnd : StoryAction
    {
        public override void OnStart(StoryPlayer sp)
        {
            // The mirror of TalkStart: the script state goes off, the story is exited, and the
            // action ends at once.
            sp.SetScriptState(false);
            sp.StoryHandler.ExitStory();
            _isEnded = true;
        }

    }

    public class Talk : StoryAction
    {
        public string name = null;
        public string content;
        public int type;
        public string templeteId;
        public Vector3 position;
        public float scaleSize;
        public int fontSize;
        /// <summary>
        /// The lazy match takes each &lt;...&gt; tag separately, e.g. "&lt;a&gt;x&lt;b&gt;" gives
        /// "&lt;a&gt;" and "&lt;b&gt;" rather than one long match.
        /// </summary>
        private const string _pattern = @"<(.*?)>";//前后分离
        /// <summary>
        /// {0} is the extracted name and {1} the value after '_'; the name fills two places in each
        /// pattern.
        /// </summary>
        private const string _dynamicPattern = "<h spr=\"static/dynamic_expression/{0}/effect.xml,{0},{1}\">H</h>";
        private const string _staticPattern = "<h img=\"#{0}/output/{0}.xml,{0},{1}\">T</h>";
        public int delayTime = 0;

        public override void OnStart(StoryPlayer sp)
        {
            // 隐藏头像框
            SetBorderFrameVisible(false);
            // Formatting happens before Lua's StoryTalk receives this action, so the Lua side sees
            // the substituted name and the wrapped content.
            PreText();
            luaFunction.Instance.doLuaFunction("StoryTalk", this);
        }

        public void PreText()
        {
            // Only one placeholder kind is replaced per call: when name contains "<name>", any
            // "<pet>" in it is left as it is.
            if (name.IndexOf("<name>") >= 0)
            {
                name = name.Replace("<name>", DataMgr.Instance.UserData.Name);
            }
            else if (name.IndexOf("<pet>") >= 0)
            {
                name = name.Replace("<pet>", DataMgr.Instance.UserData.StoryPetName);
            }
            // Tags with '#' become static images and tags with '@' become dynamic expressions; '#'
            // is checked first. The text after the two leading characters and before the first '_'
            // is the name, and the rest up to '>' is the second value. Example: "<#abc_12>" gives
            // "abc" and "12". A '#' tag without '_' is left as it is; an '@' tag without '_' makes
            // Substring throw. Other tags are left as they are.
            MatchCollection matches = Regex.Matches(content, _pattern);
            foreach (Match m in matches)
            {
                if (m.Value.Contains("#"))
                {
                    int indexP = m.Value.IndexOf('_');
                    if (indexP < 0)
                    {
                        continue;
                    }
                    string imageName = m.Value.Substring(2, indexP - 2);
                    string index = m.Value.Substring(indexP + 1, m.Value.LastIndexOf('>') - indexP - 1);
                    // Replace converts every copy of the tag text at once, so a later match with
                    // the same text finds nothing left to replace.
                    content = content.Replace(m.Value, String.Format(_staticPattern, imageName, index));
                }
                else if (m.Value.Contains("@"))
                {
                    int indexP = m.Value.IndexOf('_');
                    string imageName = m.Value.Substring(2, indexP - 2);
                    string index = m.Value.Substring(indexP + 1, m.Value.LastIndexOf('>') - indexP - 1);
                    content = content.Replace(m.Value, String.Format(_dynamicPattern, imageName, index));
                }
            }
            // content is changed in place, so each call to PreText adds another font wrapper, e.g.
            // fontSize 24 gives "<font size='24'>…</font>".
            content = "<font size='" + fontSize + "'>" + content + "</font>";
        }

        /*
         * 设置头像框可见性
         * @param flag 可见性
         */
        private void SetBorderFrameVisible(bool flag)
        {
            // 故事引擎条幅UI
            BlackBorderAnimationUI borderUI = NewUGuiManger.Instance.GetUIByName(StoryEngineBase.Style.BlackBorderAnimationUI.ToString()) as BlackBorderAnimationUI;
            // With no border UI open, the visibility change is skipped.
            if (borderUI != null)
            {
                borderUI.SetBottomVisible(flag);
            }
        }
    }

    public class UIAction: StoryAction
    {
        public override void OnStart( StoryPlayer sp )
        {
            // Closes the story talk UI through Lua only if it is open, then stops any border talk
            // and shows the bottom border again; the action finishes immediately.
            NewUGui ngui = NewUGuiManger.Instance.GetUiByTagName("GameUIStoryTalk");
            if (ngui != null)
            {
                luaFunction.Instance.doLuaFunction("closeUi", UITAG.GetTag("GameUIStoryTalk"));
            }
            BlackBorderTalk talkUI = NewUGuiManger.Instance.GetUIByName(StoryEngineBase.Style.BlackBorderTalk.ToString()) as BlackBorderTalk;
            if (talkUI != null)
            {
                talkUI.stop();
            }

            BlackBorderAnimationUI borderUI = NewUGuiManger.Instance.GetUIByName(StoryEngineBase.Style.BlackBorderAnimationUI.ToString()) as BlackBorderAnimationUI;
            if (borderUI != null)
            {
                borderUI.SetBottomVisible(true);
            }
            SetComplete();
        }
    }

    public class PlaySound : StoryAction
    {
        public string name;
        public int type;

        public override void OnStart(StoryPlayer sp)
        {
            // A type of 0 plays a voice; any other value plays a sound with both flags false.
            if (type == 0)
            {
                TianyuSoundManager.GetTianyuInstance().PlayVoice(name);
            }
            else
            {
                TianyuSoundManager.GetTianyuInstance().PlaySound(name, false, false);
            }
            SetComplete();
        }
    }
    // Move a Unit
    public class UnitMoveToPos : StoryAction
    {
        public uint unitId;
        public Vector3 target;
        public string act;
        public float speed;
        public override void OnStart(StoryPlayer sp)
        {
            // The delegate wraps MoveCallback, so the action ends when the manager reports the
            // move finished.
            BattleStoryManager.GetInstance().MoveUnitToPos(unitId, target, act, speed, new BattleStoryManager.UnitMoveOK(MoveCallback));
        }

        private void MoveCallback()
        {
            SetComplete();
        }
    }

    public class ShowBlackBorderAnimationAction : StoryAction
    {
        private BlackBorderAnimationUI panel = null;

        public override void OnStart(StoryPlayer sp)
        {
            // Any existing panel is finished and removed first, so the new panel replaces it
            // instead of stacking on it.
            panel = NewUGuiManger.Instance.GetUIByName(StoryEngineBase.Style.BlackBorderAnimationUI.ToString()) as BlackBorderAnimationUI;
            if (panel != null)
            {
                panel.OnFinsh_Callback(null);
                panel.RemoveFromParent(true);
            }

            panel = new BlackBorderAnimationUI(this);
            NewUGuiManger.Instance.LayerAddChild(panel, NewUGui.UILayer.UI);
            // OnStart does not call SetComplete; the action stays unfinished until something else,
            // such as the panel given this action, calls it.
            panel.FadeIn();
			
        }

        public override void OnStop(StoryPlayer sp)
        {
            panel = null;
        }
    }

    public class ShowBlackFrameImmediate : StoryAction
    {
        private BlackBorderAnimationUI panel = null;

        public override void OnStart(StoryPlayer sp)
        {
            panel = NewUGuiManger.Instance.GetUIByName(StoryEngineBase.Style.BlackBorderAnimationUI.ToString()) as BlackBorderAnimationUI;
            if (panel != null)
            {
                panel.OnFinsh_Callback(null);
                panel.RemoveFromParent(true);
            }

            panel = new BlackBorderAnimationUI(this);
            NewUGuiManger.Instance.LayerAddChild(panel, NewUGui.UILayer.UI);
            // Unlike the animated variant, this one completes in the same call.
            panel.FadeInImmediate();
            SetComplete();
        }

        public override void OnStop(StoryPlayer sp)
        {
            panel = null;
        }
    }

    public class HideBlackBorderAnimationAction : StoryAction
    {
        private BlackBorderAnimationUI panel = null;

        public override void OnStart(StoryPlayer sp)
        {
            panel = NewUGuiManger.Instance.GetUIByName(StoryEngineBase.Style.BlackBorderAnimationUI.ToString()) as BlackBorderAnimationUI;
            if (panel != null)
            {
                // The existing panel is pointed at this action before it fades out.
                panel.SetAction(this);
                panel.FadeOut();
            }
            else
            {
                // With no panel to hide, an alert names the running script and the action
                // completes, so the story is not left waiting.
                PopupBox.Instance.ShowCehuaAlert(String.Format("<size=22><color=white> Try to HideBlackBorder failure.\n请策划大爷检查\nAt\"{0}.lua\"</color></size>", sp.GetScript()));
                SetComplete();
            }
        }

        public override void OnStop(StoryPlayer sp)
        {
            // If the panel is still held at stop, it is disposed and removed.
            if (panel != null)
            {
                panel.Dispose();
                panel.RemoveFromParent(true);
                panel = null;
            }
        }

    }

    public class ShowBlackScreenAnimationAction : StoryAction
    {
        private BlackScreenAnimationUI panel = null;
        public bool isImmediate = false;

        public override void OnStart(StoryPlayer sp)
        {
            panel = NewUGuiManger.Instance.GetUIByName(StoryEngineBase.Style.BlackScreenAnimationUI.ToString()) as BlackScreenAnimationUI;
            if (panel != null)
            {
                // As with the border, any old black screen is finished and removed before a new
                // one is built.
                panel.OnFinsh_Callback(null);
                panel.RemoveFromParent(false);
                panel.Dispose();
            }


            panel = new BlackScreenAnimationUI(this);
            NewUGuiManger.Instance.LayerAddChild(panel, NewUGui.UILayer.UI);
            // With isImmediate the screen appears at once and the action ends; otherwise it fades
            // in and stays unfinished after OnStart.
            if (isImmediate == true)
            {
                panel.FadeInImmediate();
                SetComplete();
            }
            else
            {
                panel.FadeIn();
            }
        }

        public override void OnStop(StoryPlayer sp)
        {
            panel = null;
        }
    }

    public class HideBlackScreenAnimationAction : StoryAction
    {
        private BlackScreenAnimationUI panel = null;

        public override void OnStart(StoryPlayer sp)
        {
            panel = NewUGuiManger.Instance.GetUIByName(StoryEngineBase.Style.BlackScreenAnimationUI.ToString()) as BlackScreenAnimationUI;
            if (panel != null)
            {
                // The existing black screen is pointed at this action before fading out, and the
                // action does not complete here.
                panel.SetAction(this);
                panel.FadeOut();
            }
            else
            {
                PopupBox.Instance.ShowCehuaAlert(String.Format("<size=22><color=white> Try to HideBlackScreen failure.\n请策划大爷检查\nAt\"{0}.lua\"</color></size>", sp.GetScript()));
                SetComplete();
            }
        }

        public override void OnStop(StoryPlayer sp)
        {
            if (panel != null)
            {
                // A panel still held at stop is removed from its parent.
                panel.RemoveFromParent(true);
                panel = null;
            }
        }
    }

    public class ShowScreenTextAnimationAction : StoryAction
    {
        private ScreenTextAnimationUI screenTextUI = null;

        public List<string> textList;
        public int fontSize;
        public int lineSpace;

        public override void OnStart(StoryPlayer sp)
        {
            screenTextUI = NewUGuiManger.Instance.GetUIByName(StoryEngineBase.Style.ScreenTextAnimationUI.ToString()) as ScreenTextAnimationUI;
            if (screenTextUI != null)
            {
                // An open screen text UI is finished and disposed before the new one is built from
                // textList, fontSize and lineSpace.
                screenTextUI.OnFinsh_Callback(null);
                screenTextUI.Dispose();
            }

            // The action is passed in with the text, and OnStart does not call SetComplete.
            screenTextUI = new ScreenTextAnimationUI(this, textList, fontSize, lineSpace);
        }

        public override void OnStop(StoryPlayer sp)
        {
            screenTextUI = null;
        }
    }

    public class ShowScreenMoveTextAnimationAction : StoryAction
    {
        private ScreenTextMoveAnimationUI screenMoveUI = null;

        public string textA;
        public string textB;

        public override void OnStart(StoryPlayer sp)
        {
            screenMoveUI = NewUGuiManger.Instance.GetUIByName(StoryEngineBase.Style.ScreenTextMoveAnimationUI.ToString()) as ScreenTextMoveAnimationUI;
            if (screenMoveUI != null)
            {
                // The old move-text UI is finished, removed and disposed before a new one is made
                // for textA and textB.
                screenMoveUI.OnFinsh_Callback();
                screenMoveUI.RemoveFromParent(false);
                screenMoveUI.Dispose();
            }

            screenMoveUI = new ScreenTextMoveAnimationUI(this, textA, textB);
        }

        public override void OnStop(StoryPlayer sp)
        {
            screenMoveUI = null;
        }
    }

    public class ShowBlackBorderTalkAction : StoryAction
    {
        private BlackBorderTalk talkUI = null;

        public string text;
        public bool showAlert;
        public int delayCloseTime;

        public override void OnStart(StoryPlayer sp)
        {
            talkUI = NewUGuiManger.Instance.GetUIByName(StoryEngineBase.Style.BlackBorderTalk.ToString()) as BlackBorderTalk;
            if (talkUI != null)
            {
                // Any running border talk is stopped before the new one is created.
                talkUI.stop();
            }

            talkUI = new BlackBorderTalk(this, text, showAlert, delayCloseTime);

            // With a positive delayCloseTime the action completes at once; with zero or less it
            // stays unfinished after OnStart.
            if (delayCloseTime > 0)
            {
                SetComplete();
            }
        }

        public override void OnStop(StoryPlayer sp)
        {
            talkUI = null;
        }
    }

    public class CloseBlackBorderTalkAction : StoryAction
    {
        private BlackBorderTalk talkUI = null;

        public string text;
        public override void OnStart(StoryPlayer sp)
        {
            talkUI = NewUGuiManger.Instance.GetUIByName(StoryEngineBase.Style.BlackBorderTalk.ToString()) as BlackBorderTalk;
            if (talkUI != null)
            {
                // Stops the current border talk if there is one; the action completes whether or
                // not one was found.
                talkUI.stop();
            }

            SetComplete();
        }

        public override void OnStop(StoryPlayer sp)
        {
            talkUI = null;
        }
    }
}
