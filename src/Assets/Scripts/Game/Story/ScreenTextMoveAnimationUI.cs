/*
 * Builds a two-line title on the tip layer and runs it as a chain of actions, each started from
 * the previous one's finish callback: the second line's slide leads to a hold, the hold to a fade,
 * and the fade to completing the story action, removing the title and disposing it. The story
 * action is held in one field that is cleared after use, so it is completed at most once.
 */
using UnityEngine;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIAction;
using CommonUnity3D.UGUIEditor.UI;
using Assets.Scripts.Game.Story.Action;

namespace Assets.Scripts.Game.Story
{
    /// <summary>
    /// A two-line title: the first line slides in from the left and the second from the right
    /// (MOVE_TIME s), they stay HOLD_TIME s, then the title fades out (FADE_TIME s), completes the
    /// story action (when one is given) and goes.
    /// </summary>
    public class ScreenTextMoveAnimationUI : DisplayNode
    {
        private const float MOVE_TIME = 1f;
        private const float HOLD_TIME = 2f;
        private const float FADE_TIME = 1f;
        private const int FONT_SIZE = 34;
        private const int LINE_SPACE = 50;

        StoryAction _action;

        public ScreenTextMoveAnimationUI(string textA, string textB)
            : this(null, textA, textB)
        {
        }

        public ScreenTextMoveAnimationUI(StoryAction action, string textA, string textB)
            : base(string.Empty)
        {
            _action = action;
            Name = StoryEngineBase.Style.ScreenTextMoveAnimationUI.ToString();
            Bounds2D = new Rect(0, 0, NewUGuiManger.Instance.ScreenWidth, NewUGuiManger.Instance.ScreenHeight);
            NewUGuiManger.Instance.GetTipLayer().AddChild(this);
            TYLabel first = AddLine("textA", textA, new Vector2(-Width, -LINE_SPACE / 2));
            TYLabel second = AddLine("textB", textB, new Vector2(Width, LINE_SPACE / 2));
            first.AddAction(new MoveAction { Duration = MOVE_TIME, TargetX = 0, TargetY = first.Y });
            // Only the second move carries a callback. Both moves last MOVE_TIME, so they end
            // together and the hold is started once.
            second.AddAction(new MoveAction
            {
                Duration = MOVE_TIME,
                TargetX = 0,
                TargetY = second.Y,
                ActionFinishCallBack = new ActionBase.ActionFinishHandler(OnMoved_Callback),
            });
        }

        /// <summary>A line of text, placed at start (out of the screen), centred on the screen.</summary>
        private TYLabel AddLine(string name, string text, Vector2 start)
        {
            TYLabel label = new TYLabel(text ?? string.Empty);
            label.Name = name;
            // The label spans the whole screen, so the MiddleCenter anchor centres the text, and
            // Position2D shifts the whole box.
            label.Bounds2D = Bounds2D;
            label.SetBorder(Color.black, new Vector2(-1, 1));
            label.FontSize = FONT_SIZE;
            label.setBestFit(false);
            label.TextGraphics.Anchor = CommonUI.Data.TextAnchor.MiddleCenter;
            AddChild(label);
            label.Position2D = start;
            return label;
        }

        private void OnMoved_Callback(IActionCompment sender)
        {
            // The hold and the fade are run on the title node itself, not on either line.
            AddAction(new DelayAction
            {
                Duration = HOLD_TIME,
                ActionFinishCallBack = new ActionBase.ActionFinishHandler(OnHeld_Callback),
            });
        }

        private void OnHeld_Callback(IActionCompment sender)
        {
            AddAction(new FadeAction
            {
                Duration = FADE_TIME,
                TargetAlpha = 0,
                ActionFinishCallBack = new ActionBase.ActionFinishHandler(OnFaded_Callback),
            });
        }

        private void OnFaded_Callback(IActionCompment sender)
        {
            // The story action is completed before the title is removed and disposed.
            OnFinsh_Callback();
            RemoveFromParent(false);
            Dispose();
        }

        /// <summary>Completes the story action once and then drops it.</summary>
        public void OnFinsh_Callback()
        {
            if (_action == null)
            {
                return;
            }

            _action.SetComplete();
            // Clearing the field makes a repeat call, from outside or after the fade, do nothing.
            _action = null;
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            // Once disposed, a later OnFinsh_Callback finds no action and completes nothing.
            _action = null;
        }
    }
}
