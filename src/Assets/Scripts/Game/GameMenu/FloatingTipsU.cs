using System.Collections.Generic;
using CommonUnity3D.UGUIEditor.UI;
using UnityEngine;

namespace Assets.Scripts.Game.GameMenu
{
    /// <summary>
    /// Short messages that float up the middle of the screen and fade: each tip is a copy of the
    /// layout's "lb_tip" label, rising for LIFE_TIME seconds and fading over the last FADE_TIME. At
    /// most MAX_TIPS show; a new one pushes the oldest out.
    /// </summary>
    public class FloatingTipsU
    {
        private const string LAYOUT_PATH = "common_fox/ui_floatingtips.gui.xml";
        private const float LIFE_TIME = 2f;
        private const float FADE_TIME = 0.5f;
        private const float RISE_SPEED = 40f;
        private const int MAX_TIPS = 5;

        private class Tip
        {
            public UELabel Label;
            public float Age;
        }

        private static FloatingTipsU mInstance;

        public static FloatingTipsU Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new FloatingTipsU();
                }
                return mInstance;
            }
        }

        private NewUGui mRoot;
        private UELabel mTemplate;
        private readonly List<Tip> mTips = new List<Tip>();
        private bool mEnable = true;

        /// <summary>While false, tips are dropped and none shows.</summary>
        public bool Enable
        {
            get { return mEnable; }
            set
            {
                mEnable = value;
                if (!value)
                {
                    ClearTips();
                }
            }
        }

        public void ShowFloatingTips(string text)
        {
            if (!mEnable || string.IsNullOrEmpty(text))
            {
                return;
            }
            if (mRoot == null || mRoot.IsDisposed)
            {
                mTips.Clear();
                mRoot = NewUGui.CreateCS(LAYOUT_PATH, NewUGui.UILayer.Tip, 0, UITAG.GetTag("GameUiFloatingTips"), false);
                mTemplate = mRoot.GetUI("lb_tip") as UELabel;
                mTemplate.Visible = false;
            }
            if (mTips.Count >= MAX_TIPS)
            {
                Remove(mTips[0]);
            }
            UELabel label = mTemplate.Clone() as UELabel;
            label.Text = text;
            mTemplate.Parent.AddChild(label);
            label.Position2D = mTemplate.Position2D;
            mTips.Add(new Tip { Label = label });
            mRoot.Transform.SetAsLastSibling();
        }

        /// <summary>Moves the tips up by dt seconds, fades the old ones and drops the finished.</summary>
        public void Update(float dt)
        {
            foreach (Tip tip in mTips.ToArray())
            {
                tip.Age += dt;
                if (tip.Age >= LIFE_TIME)
                {
                    Remove(tip);
                    continue;
                }
                tip.Label.Y -= RISE_SPEED * dt;
                tip.Label.Alpha = Mathf.Clamp01((LIFE_TIME - tip.Age) / FADE_TIME);
            }
        }

        void Remove(Tip tip)
        {
            mTips.Remove(tip);
            tip.Label.RemoveFromParent(true);
        }

        void ClearTips()
        {
            foreach (Tip tip in mTips.ToArray())
            {
                Remove(tip);
            }
        }

        /// <summary>Drops the tips and the panel; the next use starts afresh.</summary>
        public void Dispose()
        {
            ClearTips();
            if (mRoot != null)
            {
                mRoot.CloseAndDestroy();
                mRoot = null;
            }
            mInstance = null;
        }
    }
}
