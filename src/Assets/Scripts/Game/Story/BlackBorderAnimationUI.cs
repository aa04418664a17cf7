/*
 * Letterbox bars for story scenes. Two black strips, each BORDER_HEIGHT tall and as wide as the UI
 * root, start parked just off the top and bottom edges and slide in or out over half a second. The
 * StoryAction held in _action is completed by the first move to finish, so a story step can wait
 * on the bars. SetAction completes any pending action before it takes a new one.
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
    public class BlackBorderAnimationUI : DisplayNode
    {
        public const int BORDER_HEIGHT = 60;
        StoryAction _action;

        readonly ImageSprite _imgSpriteUp;
        readonly ImageSprite _imgSpriteDown;

        static Texture2D textute;

        public BlackBorderAnimationUI(StoryAction action)
            : base(string.Empty)
        {
            _action = action;
            Name = StoryEngineBase.Style.BlackBorderAnimationUI.ToString();
            Bounds2D = NewUGuiManger.Instance.NewRoot;

            // Both bars share the cached black texture from BlackUnityImage.
            UnityImage uImage = BlackUnityImage.CheckGenerateTexture(Color.black);
            _imgSpriteUp = new ImageSprite("imgSpriteUp");
            _imgSpriteUp.SetImage(uImage, new Rect(0, 0, uImage.Width, uImage.Height), new Vector2(0, 0));
            _imgSpriteUp.Transform.sizeDelta = new Vector2(uImage.Width, uImage.Height);
            _imgSpriteUp.Graphics.material = uImage.TextureMaterial;
            _imgSpriteUp.Size2D = new Vector2(Bounds2D.width, BORDER_HEIGHT);

            _imgSpriteDown = new ImageSprite("imgSpriteDown");
            _imgSpriteDown.SetImage(uImage, new Rect(0, 0, uImage.Width, uImage.Height), new Vector2(0, 0));
            _imgSpriteDown.Transform.sizeDelta = new Vector2(uImage.Width, uImage.Height);
            _imgSpriteDown.Graphics.material = uImage.TextureMaterial;
            _imgSpriteDown.Size2D = new Vector2(Bounds2D.width, BORDER_HEIGHT);
            AddChild(_imgSpriteUp);
            AddChild(_imgSpriteDown);
            // Sets the start positions: the top bar sits one bar height above the node and the
            // bottom bar begins at the node's bottom edge, both out of view.
            _imgSpriteUp.Y += -(_imgSpriteUp.Height);
            _imgSpriteDown.Y += Bounds2D.height;
        }

        public void SetAction(StoryAction act)
        {
            if (null != _action)
            {
                _action.SetComplete();
            }
            _action = act;
        }

        public void SetBottomVisible(bool flag)
        {
            if (_imgSpriteDown != null)
            {
                _imgSpriteDown.Visible = flag;
            }
        }

        /// <summary>
        /// Moves are relative to the current Y, so each FadeIn should be paired with a FadeOut; two
        /// FadeIns in a row would push each bar 120 units inward.
        /// </summary>
        public void FadeIn()
        {
            DoMoveAction(_imgSpriteUp, _imgSpriteUp.Y + _imgSpriteUp.Height);
            DoMoveAction(_imgSpriteDown, _imgSpriteDown.Y - _imgSpriteDown.Height);
        }

        public void FadeOut()
        {
            DoMoveAction(_imgSpriteUp, _imgSpriteUp.Y - _imgSpriteUp.Height);
            DoMoveAction(_imgSpriteDown, _imgSpriteDown.Y + _imgSpriteDown.Height);
        }

        /// <summary>
        /// Sets the in-view positions at once. No move runs, so the held action is not completed
        /// here.
        /// </summary>
        public void FadeInImmediate()
        {
            _imgSpriteUp.Y = _imgSpriteUp.Y + _imgSpriteUp.Height;
            _imgSpriteDown.Y = _imgSpriteDown.Y - _imgSpriteDown.Height;
        }

        private void DoMoveAction(DisplayNode node, float pos)
        {
            MoveAction action = new MoveAction
            {
                Duration = 0.5f,
                TargetX = node.X,
                TargetY = pos,
                ActionFinishCallBack = new ActionBase.ActionFinishHandler(OnFinsh_Callback)
            };
            node.AddAction(action);
        }

        /// <summary>
        /// Both bars share this callback. The first finish completes the action and clears it, so
        /// the second finish does nothing.
        /// </summary>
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
