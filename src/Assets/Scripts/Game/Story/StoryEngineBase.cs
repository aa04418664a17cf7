namespace Assets.Scripts.Game.Story
{
    /// <summary>What the story engine shares: the names of the story's own panels.</summary>
    public class StoryEngineBase
    {
        /// <summary>The story panels; each panel is named after its style, so a step finds it by name.</summary>
        public enum Style
        {
            BlackBorderAnimationUI,
            BlackScreenAnimationUI,
            ScreenTextAnimationUI,
            ScreenTextMoveAnimationUI,
            BlackBorderTalk,
        }
    }
}
