// Stand-in for the maker's UI library (CommonUI.Sound): the sound manager the UI plays its sounds
// through; the game gives the one that plays them. See README.
namespace CommonUI.Sound
{
    public abstract class SoundManager
    {
        protected SoundManager()
        {
            Instance = this;
        }

        /// <summary>The last sound manager made.</summary>
        internal static SoundManager Instance { get; private set; }

        public abstract void PlaySound(string name);

        public abstract void Play3DSound(string name, float x, float y, float z);

        /// <summary>The sound a button plays when clicked.</summary>
        public abstract string GetDefaultBtnSound();
    }
}
