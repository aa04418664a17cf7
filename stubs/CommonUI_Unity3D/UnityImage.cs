// Stand-in for the maker's UI library on Unity (CommonUI_Unity3D.Impl): an image made of a texture. The
// art is a blank placeholder texture; the image keeps its name and size. See README.
using UnityEngine;

namespace CommonUI_Unity3D.Impl
{
    public class UnityImage
    {
        public UnityImage(Texture2D texture, string name)
        {
            Texture = texture;
            this.name = name;
            TextureMaterial = new Material { name = name };
        }

        public string name { get; private set; }
        public Texture2D Texture { get; private set; }
        public Material TextureMaterial { get; private set; }

        public int Width
        {
            get { return Texture == null ? 0 : Texture.width; }
        }

        public int Height
        {
            get { return Texture == null ? 0 : Texture.height; }
        }

        /// <summary>Lets the texture go (the size stays 0 from then on).</summary>
        public void Dispose()
        {
            Texture = null;
        }
    }
}
