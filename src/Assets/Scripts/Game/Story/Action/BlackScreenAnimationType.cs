/*
 * Numbers the black-screen animation styles used by story actions, starting from one.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Game.Story.Action
{
    public enum BlackScreenAnimationType
    {
        UpDown = 1,         // 盖章
        LeftRight = 2,      // 左右来回闪
        LeanLeftRight = 3,  // 左右倾斜

    }


}
