// Stand-in for the maker's UI driver (CommonUI_Unity3D.Impl.UnityDriver): the part that makes
// resource-pack updaters (the rest of the class is the UI library's); see README.
using System;
using System.IO;
using MPQ.Updater;

namespace CommonUI_Unity3D.Impl
{
    public partial class UnityDriver
    {
        /// <summary>
        /// An updater of the packs listed at versionUri, fetched from remotes[0] into saveRoot (files
        /// already in bundleRoot count as had); chapterIndex limits it to the files tagged with a
        /// chapter up to it (negative: all). redownload fetches every listed file again. It starts
        /// on Start and works on Update.
        /// </summary>
        public static MPQUpdater CreateMPQUpdater(Uri versionUri, string[] remotes, string versionFileName, DirectoryInfo saveRoot,
            DirectoryInfo bundleRoot, bool redownload, int chapterIndex, MPQUpdaterListener listener)
        {
            return new MPQUpdater(versionUri, remotes, versionFileName, saveRoot, bundleRoot, redownload, chapterIndex, listener);
        }
    }
}
