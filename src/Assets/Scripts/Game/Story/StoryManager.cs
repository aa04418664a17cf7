using System;
using CommonUnity3D.UGUI;

namespace Assets.Scripts.Game.Story
{
    /// <summary>The story panels on the UI layers.</summary>
    public static class StoryManager
    {
        /// <summary>Takes every story panel off the layers (the scene is left).</summary>
        public static void ClearLayer()
        {
            foreach (StoryEngineBase.Style style in Enum.GetValues(typeof(StoryEngineBase.Style)))
            {
                for (DisplayNode panel = NewUGuiManger.Instance.GetUIByName(style.ToString()); panel != null; panel = NewUGuiManger.Instance.GetUIByName(style.ToString()))
                {
                    panel.RemoveFromParent(true);
                }
            }
        }
    }
}
