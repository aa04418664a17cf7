// Stand-in for the maker's UI library (CommonUI.Loader): a loaded image resource kept in the UI editor's
// image map; see README.
namespace CommonUI.Loader
{
    public abstract class AbstractLoader
    {
        public string FileName { get; protected set; }

        public abstract bool IsLoaded();

        /// <summary>The image loaded for that file name, or null.</summary>
        public abstract object GetImage(string name);

        /// <summary>Lets the texture go; the loader stays in the map.</summary>
        public abstract void ReleaseTexture();

        public abstract void Dispose();
    }
}
