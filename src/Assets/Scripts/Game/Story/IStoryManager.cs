using UnityEngine;

namespace Assets.Scripts.Game.Story
{
    /// <summary>
    /// 剧情类统一接口
    /// </summary>
    public interface IStoryManager
    {
        /// <summary>
        /// 剧情开始
        /// </summary>
        void EnterStory();

        /// <summary>
        /// 剧情结束
        /// </summary>
        void ExitStory();
    }
}
