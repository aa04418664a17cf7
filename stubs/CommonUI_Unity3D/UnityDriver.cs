// Stand-in for the maker's UI library on Unity (CommonUI_Unity3D.Impl): the driver that gives the UI
// library its files. "mpq://<rest>" (the game's resource packs) reads Application.dataPath +
// "/Resources/<rest>"; other paths are files. See README.
using System.IO;
using UnityEngine;

namespace CommonUI_Unity3D.Impl
{
    public partial class UnityDriver
    {
        public const string MPQ_PREFIX = "mpq://";

        /// <summary>The driver installed by SetDirver.</summary>
        public static UnityDriver UnityInstance { get; private set; }

        public static void SetDirver()
        {
            if (UnityInstance == null)
            {
                UnityInstance = new UnityDriver();
            }
        }

        /// <summary>The file a path names on this machine.</summary>
        public static string ToFilePath(string path)
        {
            if (path.StartsWith(MPQ_PREFIX))
            {
                return Path.Combine(Application.dataPath, "Resources", path.Substring(MPQ_PREFIX.Length).TrimStart('/'));
            }
            return path.StartsWith("file://") ? path.Substring("file://".Length) : path;
        }

        /// <summary>The bytes of the file, or null if there is none.</summary>
        public byte[] LoadData(string path)
        {
            string file = ToFilePath(path);
            if (!File.Exists(file))
            {
                Debug.LogWarning("UnityDriver: no file " + path);
                return null;
            }
            return File.ReadAllBytes(file);
        }
    }
}
