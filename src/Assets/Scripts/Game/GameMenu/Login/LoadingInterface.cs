/*
 * Base class for one step queued on the loading screen: LoadBegin runs once while IsInit is false,
 * then LoadOver is polled until it returns true, which by default happens at once.
 */
using UnityEngine;

namespace Assets.Scripts.Game.GameMenu.Login
{
    public class LoadingInterface
    {
        public bool mIsInit = false;
        public LoadingInterface()
        {

        }
        public bool IsInit
        {
            get
            {
                return mIsInit;
            }
            set
            {
                mIsInit = value;
            }
        }
        public virtual void LoadBegin()
        {

        }
        public virtual bool LoadOver()
        {
            return true;
        }
    }
}
