// Stand-in for the game's pack-copy progress (Zaldara.CDN.DataDownload.FileUtils); see README.
namespace Zaldara.CDN.DataDownload
{
    public static class FileUtils
    {
        /// <summary>
        /// The progress of the copy of the packaged packs out of the app (an Android step): bytes had,
        /// bytes needed, fraction, and whether it is done. This desktop build reads the packs in place
        /// and copies nothing, so there is nothing to have and the copy is done.
        /// </summary>
        public static bool GetProgress(out long have, out long need, out float progress)
        {
            have = 0;
            need = 0;
            progress = 1f;
            return true;
        }
    }
}
