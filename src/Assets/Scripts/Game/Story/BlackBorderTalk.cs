/*
 * Dialogue caption for story scenes. A transparent full-size canvas, inserted at the back of the
 * tip layer, shows rich text near the bottom and can show a blinking skip hint at the top. A click
 * completes the held StoryAction and, once any close delay has passed, removes and disposes the
 * node; stop does the same without waiting. The hint blinks by chaining fade and delay actions
 * through their finish callbacks.
 */
using UnityEngine;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIAction;
using CommonUnity3D.UGUIEditor.UI;
using UnityEngine.UI;
using CommonUnity3D.UGUIEditor;
using UnityEngine.EventSystems;
using Assets.Scripts.Game.Story.Action;
using CommonUI.Data;
using CommonUI.Display.Text;

namespace Assets.Scripts.Game.Story
{
    public class BlackBorderTalk : DisplayNode
    {
        StoryAction _action;
        RichTextPan richText;
        UELabel mLabelTip;
        UECanvas canvas;
        string text;

        public BlackBorderTalk(StoryAction action, string text, bool showAlert, float delayCloseTime)
            : base(string.Empty)
        {
            DisplayNode layer = NewUGuiManger.Instance.GetTipLayer();
            EnableChildren = true;
            Size2D = layer.Size2D;
            Name = StoryEngineBase.Style.BlackBorderTalk.ToString();

            canvas = new UECanvas();
            canvas.Layout = UILayout.CreateUILayoutColor(Color.clear, Color.clear);
            canvas.Enable = true;
            canvas.IsInteractive = true;
            canvas.Size2D = layer.Size2D;
            AddChild(canvas);

            richText = new RichTextPan(true);
            richText.Name = "richtext";
            richText.Size2D = new Vector2(0.8f * layer.Size2D.x, 60);
            canvas.AddChild(richText);

            // Index 0 puts this node behind the layer's other children.
            layer.AddChildAt(this, 0);

            _action = action;

            if (showAlert)
            {
                string tiptext = luaFunction.Instance.getLuaString("textConfig/AllText", "STORY_SKIP_TIP");
                mLabelTip = new UELabel(tiptext);
                mLabelTip.TextGraphics.Anchor = CommonUI.Data.TextAnchor.MiddleCenter;
                mLabelTip.Height = 60;
                mLabelTip.FontSize = 22;
                canvas.AddChild(mLabelTip);
                mLabelTip.Alpha = 0;

                mLabelTip.Position2D = new Vector2((layer.Width - mLabelTip.Width) / 2, 0);

                // Fades the hint from 0 to 1, which starts the endless blink cycle in DelayAction.
                AddFadeEffect(1);
            }


            if (delayCloseTime > 0)
            {
                // delayCloseTime is in milliseconds: with 2000, clicks cannot close the node for 2
                // seconds, though they still complete the action.
                mCanBeClose = false;
                DelayClose(delayCloseTime);
            }

            richText.XmlText = text;
            richText.RichTextLayer.SetWidth(richText.Size2D.x + 1);

            int count = richText.RichTextLayer.getRegionLen();
            BaseRichTextLayer.Region region = richText.RichTextLayer.GetNowRegion(0);

            // Text height is the region count times the first region's height, which assumes every
            // line is the same height; two regions of 30 give 60.
            var height = count * (region.Bounds.height);
            // Centers the text horizontally and places its middle 30 units above the canvas
            // bottom: with a height of 60, Y is the canvas height minus 60.
            richText.Position2D = new Vector2(layer.Size2D.x / 2 - richText.Size2D.x / 2, canvas.Size2D.y - 30 - (height / 2));

            canvas.Transform.SetAsLastSibling();

            canvas.event_PointerClick = Click;
        }

        void AddFadeEffect(float Alpha)
        {
            if (this.mLabelTip != null)
            {
                ActionBase.ActionFinishHandler handle = (IActionCompment sender) =>
                {
                    DelayAction(sender.Alpha);
                };
                var action = new FadeAction();
                action.TargetAlpha = Alpha;
                action.Duration = 0.4f;
                action.ActionFinishCallBack = handle;
                mLabelTip.AddAction(action);
            }
        }

        bool mCanBeClose = true;

        void DelayClose(float delayTime)
        {
            ActionBase.ActionFinishHandler handle = (IActionCompment sender) =>
            {
                mCanBeClose = true;
            };

            var action = new DelayAction();
            action.Duration = delayTime / 1000;
            action.ActionFinishCallBack = handle;

            canvas.AddAction(action);
        }

        /// <summary>
        /// Holds the hint for 1.5 seconds after it becomes visible and 0.1 seconds after it
        /// vanishes, then fades to the opposite alpha, so it stays up for most of each cycle.
        /// </summary>
        void DelayAction(float alpha)
        {
            ActionBase.ActionFinishHandler handle = (IActionCompment sender) =>
            {
                if (sender.Alpha == 0)
                {
                    AddFadeEffect(1);
                }
                else
                {
                    AddFadeEffect(0);
                }
            };

            var action = new DelayAction();
            action.Duration = (alpha == 0 ? 0.1f : 1.5f);
            action.ActionFinishCallBack = handle;

            mLabelTip.AddAction(action);
        }

        /// <summary>
        /// The first click always completes the action, even while closing is still blocked.
        /// _action is then cleared, so later clicks do not complete it again.
        /// </summary>
        void Click(DisplayNode sender, PointerEventData touch)
        {
            if (null != _action)
            {
                _action.SetComplete();
                _action = null;
            }


            if (mCanBeClose)
            {
                RemoveFromParent(false);
                Dispose();
            }

        }

        /// <summary>
        /// Closes the node whatever mCanBeClose says.
        /// </summary>
        public void stop()
        {
            if (null != _action)
            {
                _action.SetComplete();
            }
            RemoveFromParent(false);
            Dispose();
        }
    }
}
