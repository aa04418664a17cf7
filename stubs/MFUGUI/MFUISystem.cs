// Stand-in for the maker's UI system component (MFUGUI): put on the UI camera, it installs the UI
// library's Unity driver; see README.
using UnityEngine;
using CommonUI_Unity3D.Impl;

namespace MFUGUI
{
    public class MFUISystem : MonoBehaviour
    {
        public void InitDriver()
        {
            UnityDriver.SetDirver();
        }
    }
}
