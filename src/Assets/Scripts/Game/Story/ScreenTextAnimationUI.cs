/*
 * Screen captions that reveal lines one after another. Each string becomes a full-screen, centered
 * label that starts invisible, and the labels fade in one by one, each over 1.5 seconds. When all
 * lines are shown, the whole node waits one second and fades out over 1.5 seconds, then completes
 * the held StoryAction and removes and disposes itself. The sequence runs entirely through action
 * finish callbacks, with NodeList acting as the queue of lines not yet shown.
 */
using System.Collections.Generic;
using UnityEngine;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIAction;
using CommonUnity3D.UGUIEditor;
using CommonUnity3D.UGUIEditor.UI;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using CommonUI_Unity3D.Impl;
using Assets.Scripts.Game.Story.Action;

namespace Assets.Scripts.Game.Story
{
    public class ScreenTextAnimationUI : DisplayNode
    {
        StoryAction _action;
        List<DisplayNode> NodeList;
        public List<string> textList;
        /// <summary>
        /// 字体的大小
        /// </summary>
        public int fontSize = 34;
        /// <summary>
        /// 行间距
        /// </summary>
        public int lineSpace = 40;


        public ScreenTextAnimationUI(StoryAction action, List<string> textList, int fontSize, int lineSpace)
            : base(string.Empty)
        {
            _action = action;
            this.textList = textList;

            // Zero keeps the default font size of 34 and line spacing of 40.
            if (fontSize != 0)
                this.fontSize = fontSize;

            if (lineSpace != 0)
                this.lineSpace = lineSpace;

            Name = StoryEngineBase.Style.ScreenTextAnimationUI.ToString();


            Bounds2D = new Rect(0, 0, NewUGuiManger.Instance.ScreenWidth, NewUGuiManger.Instance.ScreenHeight);
            NodeList = new List<DisplayNode>();
            for (int i = 0; i < textList.Count; i++)
            {
                TYLabel textSprite = new TYLabel(textList[i]);
                textSprite.Bounds2D = Bounds2D;
                textSprite.Name = "text" + i;
                textSprite.SetBorder(Color.black, new Vector2(-1, 1));
                textSprite.FontSize = this.fontSize;
                textSprite.setBestFit(false);
                textSprite.TextGraphics.Anchor = CommonUI.Data.TextAnchor.MiddleCenter;
                AddChild(textSprite);
                textSprite.Y += this.lineSpace * i - this.lineSpace;
                NodeList.Add(textSprite);
                textSprite.Alpha = 0;
            }
            // Adding the node to the tip layer and calling ShowText starts the sequence during
            // construction, so no other call is needed to begin it.
            NewUGuiManger.Instance.GetTipLayer().AddChild(this);
            ShowText();
        }

        /// <summary>
        /// Runs again after each fade. While lines remain, it fades the next one in. Once the queue
        /// is empty and the node is still visible, it schedules the one-second hold. The node's own
        /// fade-out then lands back here with alpha 0, and it stops.
        /// </summary>
        private void ShowText()
        {
            var line = GetText();
            if (line != null)
            {
                DoAlphaAction(line);
            }
            else
            {
                if (this.Alpha <= 0)
                {
                    stop();
                    return;
                }
                DoDelayAction(this, 1);
            }
        }
        private void FadeOut()
        {
            DoAlphaAction(this, 0);
        }

        private void stop()
        {
            if (null != _action)
            {
                _action.SetComplete();
            }
            RemoveFromParent(false);
            Dispose();
        }
        #region 动作
        private void DoDelayAction(DisplayNode node, float time)
        {
            DelayAction action = new DelayAction
            {
                Duration = time,
                ActionFinishCallBack = new ActionBase.ActionFinishHandler(OnEndAlpha_Callback)
            };
            node.AddAction(action);
        }
        private void DoAlphaAction(DisplayNode node, float alpha = 1)
        {
            FadeAction action = new FadeAction
            {
                Duration = 1.5f,
                TargetAlpha = alpha,
                ActionFinishCallBack = new ActionBase.ActionFinishHandler(OnEndText_Callback),
            };

            node.AddAction(action);
        }
        private void OnEndText_Callback(IActionCompment sender)
        {
            ShowText();
        }

        private void OnEndAlpha_Callback(IActionCompment sender)
        {
            FadeOut();
        }

        /// <summary>
        /// Takes lines from the front, so they appear in list order; returns null when none are
        /// left.
        /// </summary>
        private DisplayNode GetText()
        {
            if (NodeList != null && NodeList.Count > 0)
            {
                var first = NodeList[0];
                NodeList.Remove(first);
                return first;
            }
            return null;
        }
        #endregion
        /// <summary>
        /// Replaces the action without completing the previous one.
        /// </summary>
        public void SetAction(StoryAction act)
        {
            _action = act;
        }

        public void OnFinsh_Callback(IActionCompment sender)
        {
            if (_action == null)
            {
                return;
            }

            _action.SetComplete();
            _action = null;
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            RemoveFromParent(false);
        }
    }
}
