/*
 * Lazily builds one shared 2x2 black texture image for the story overlays and keeps it until
 * DestroyTexture disposes of it.
 */
using CommonUI_Unity3D.Impl;
using UnityEngine;

namespace Assets.Scripts.Game.Story
{
    public class BlackUnityImage
    {
        private static UnityImage uImage = null;

        public static UnityImage CheckGenerateTexture(Color c)
        {
            if (null == uImage)
            {
                Texture2D texture = new Texture2D(2, 2, TextureFormat.RGB24, false);
                for (int x = 0; x < texture.width; x++)
                {
                    for (int y = 0; y < texture.height; y++)
                    {
                        texture.SetPixel(x, y, Color.black);
                    }
                }
                // Apply uploads the pixels that were set before the texture is wrapped.
                texture.Apply();
                uImage = new UnityImage(texture, "uImage");
            }
            return uImage;
        }

        /// <summary>
        /// After disposal, the next CheckGenerateTexture call builds a fresh image.
        /// </summary>
        public static void DestroyTexture()
        {
            if (null != uImage)
            {
                uImage.Dispose();
                uImage = null;
            }
        }

    }
}
