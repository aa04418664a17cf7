/*
 * Full-screen black overlay that fades its single sprite in or out over half a second and
 * completes the held StoryAction when the fade ends. SetAction completes any pending action before
 * replacing it. The finish callback clears the action, so it completes only once.
 */
using UnityEngine;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIAction;
using CommonUnity3D.UGUIEditor.UI;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using CommonUI_Unity3D.Impl;
using Assets.Scripts.Game.Story.Action;

namespace Assets.Scripts.Game.Story
{
    public class BlackScreenAnimationUI : DisplayNode
    {
        StoryAction _action;

        readonly ImageSprite _imgSprite;

        public BlackScreenAnimationUI(StoryAction action)
            : base(string.Empty)
        {
            _action = action;
            Name = StoryEngineBase.Style.BlackScreenAnimationUI.ToString();
            Vector2 v = NewUGuiManger.Instance.GetTipLayer().Size2D;
            Bounds2D = new Rect(0, 0, v.x, v.y);

            UnityImage uImage = BlackUnityImage.CheckGenerateTexture(Color.black);
            _imgSprite = new ImageSprite("imgSpriteUp");
            _imgSprite.SetImage(uImage, new Rect(0, 0, uImage.Width, uImage.Height), new Vector2(0, 0));
            _imgSprite.Transform.sizeDelta = new Vector2(uImage.Width, uImage.Height);
            _imgSprite.Graphics.material = uImage.TextureMaterial;
            // Sized to the tip layer's height and to its width plus 100.
            _imgSprite.Size2D = new Vector2(Bounds2D.width + 100, Bounds2D.height);
            AddChild(_imgSprite);
        }

        public void SetAction(StoryAction act)
        {
            if (null != _action)
            {
                _action.SetComplete();
            }
            _action = act;
        }

        /// <summary>
        /// Both fades first force the starting alpha, so each runs the full range from 1 to 0 or 0
        /// to 1, whatever the current alpha is.
        /// </summary>
        public void FadeOut()
        {
            _imgSprite.Alpha = 1;
            DoAlphaAction(_imgSprite, 0);

        }

        public void FadeIn()
        {
            _imgSprite.Alpha = 0;
            DoAlphaAction(_imgSprite, 1);
        }

        /// <summary>
        /// Shows the black screen at once without running a fade, so the held action is not
        /// completed.
        /// </summary>
        public void FadeInImmediate()
        {
            _imgSprite.Alpha = 1;
        }


        private void DoAlphaAction(DisplayNode node, float alpha)
        {
            FadeAction action = new FadeAction
            {
                Duration = 0.5f,
                TargetAlpha = alpha,
                ActionFinishCallBack = new ActionBase.ActionFinishHandler(OnFinsh_Callback)
            };
            node.AddAction(action);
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
            _action = null;
        }
    }
}
