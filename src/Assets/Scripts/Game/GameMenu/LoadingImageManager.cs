/*
 * Picks a random loading background from five fixed names and caches the created image in static
 * state shared by all callers. ReloadBg replaces the cache only when the drawn name differs,
 * removing the old image first. GetImage returns the cache and creates it on first use.
 */
using UnityEngine;
using CommonUI_Unity3D.Impl;
using System;
using System.Xml.Serialization;
using CommonUnity3D.UGUI;


namespace Assets.Scripts.Game.GameMenu
{
    public class LoadingImageManager
    {
        private static string[] ImageList = new string[]{
            "loading_t1",
            "loading_t2",
            "loading_t3",
            "loading_t4",
            "loading_t5",
        };

        static string mNextFileName;
        static string mCurFileName;
        static UnityImage mBGImage;


        public static UnityImage ReloadBg()
        {
            int num = UnityEngine.Random.Range(0, ImageList.Length);
            mNextFileName = ImageList[num];
            // Drawing the same name again returns the existing image unchanged. On the first call
            // mCurFileName is null, so an image is always created.
            if (mCurFileName != mNextFileName)
            {
                mCurFileName = mNextFileName;

                if (mBGImage != null)
                {
                    GameUtil.RemoveImage(mBGImage);
                }

                mBGImage = GameUtil.CreateUnityImage(mCurFileName, "/big_picture/", ".png");
            }
            return mBGImage;
        }
        public static UnityImage GetImage()
        {
            if (mBGImage == null)
            {
                return ReloadBg();
            }
            return mBGImage;
        }
    }
}
