// Stand-in for the maker's resource-pack updater (MPQ.Updater): the check of the remote file list
// against the packs on disk and the download of what is missing into the save folder, with progress
// and events for its listener. The CDN is served in-process from Assets/StreamingAssets: a URL's
// path names the file there (no network). See README.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine;

namespace MPQ.Updater
{
    public interface MPQUpdaterListener
    {
        /// <summary>Called on the main thread, from MPQUpdater.Update.</summary>
        void onEvent(MPQUpdater updater, MPQUpdaterEvent e);
    }

    public class MPQUpdaterEvent
    {
        public const int TYPE_COMPLETE = 1;
        public const int TYPE_ERROR = -1;
        public const int TYPE_NOT_ENOUGH_SPACE = -2;
        public const int TYPE_DOWNLOAD = 3;
        public const int TYPE_UNZIP = 4;

        public MPQUpdaterEvent(int eventType)
        {
            EventType = eventType;
        }

        public int EventType { get; private set; }
    }

    /// <summary>
    /// The remote file list is text, one file a line: "name size [chapter]" (name relative to the
    /// CDN address, '\' or '/' between folders; size in bytes; chapter is the userdata tag). A file is
    /// up to date when the save folder or the packaged folder holds it with the listed size. Files
    /// ending in ZIP_EXT are gzip packs: after the download they are unpacked beside themselves
    /// (unless DoNotUnzip). Start reads the list; each Update then does one step of the work, at most
    /// one file or BYTES_PER_FRAME bytes, and sends the events of that step.
    /// </summary>
    public class MPQUpdater
    {
        public class RemoteFileInfo
        {
            public string name;
            public long size;
            public string userdata;
        }

        public class UpdateInfo
        {
            /// <summary>Bytes still to download.</summary>
            public long NeedDownload;
        }

        /// <summary>The name ending of compressed packs.</summary>
        public static string ZIP_EXT;

        const int BYTES_PER_FRAME = 16 * 1024;

        enum State
        {
            Idle,
            Check,
            Download,
            Unzip,
            Done,
        }

        readonly Uri mVersionUri;
        readonly string[] mRemotes;
        readonly string mVersionFileName;
        readonly DirectoryInfo mSaveRoot;
        readonly DirectoryInfo mBundleRoot;
        readonly bool mRedownload;
        readonly int mChapterIndex;
        readonly MPQUpdaterListener mListener;

        State mState = State.Idle;
        bool mDisposed;
        string mVersionText;
        readonly Queue<RemoteFileInfo> mDownloads = new Queue<RemoteFileInfo>();
        readonly Queue<FileInfo> mUnzips = new Queue<FileInfo>();
        byte[] mData;
        int mOffset;
        FileStream mOutput;

        internal MPQUpdater(Uri versionUri, string[] remotes, string versionFileName, DirectoryInfo saveRoot,
            DirectoryInfo bundleRoot, bool redownload, int chapterIndex, MPQUpdaterListener listener)
        {
            mVersionUri = versionUri;
            mRemotes = remotes;
            mVersionFileName = versionFileName;
            mSaveRoot = saveRoot;
            mBundleRoot = bundleRoot;
            mRedownload = redownload;
            mChapterIndex = chapterIndex;
            mListener = listener;
        }

        public bool DoNotUnzip { get; set; }
        public long TotalDownloadBytes { get; private set; }
        public long CurrentDownloadBytes { get; private set; }
        public long TotalUnzipBytes { get; private set; }
        public long CurrentUnzipBytes { get; private set; }

        /// <summary>
        /// Reads the remote list and sums the bytes of the files that pass filter and are not up to
        /// date; onList gets those files. Throws when the list can't be had.
        /// </summary>
        public static UpdateInfo CheckNeedUpdate(Uri versionUri, string versionFileName, DirectoryInfo saveRoot, DirectoryInfo bundleRoot,
            Action<List<RemoteFileInfo>> onList, Predicate<RemoteFileInfo> filter)
        {
            string text;
            List<RemoteFileInfo> need = new List<RemoteFileInfo>();
            UpdateInfo info = new UpdateInfo();
            foreach (RemoteFileInfo file in ReadList(versionUri, out text))
            {
                if (filter(file) && !IsCurrent(file, saveRoot, bundleRoot))
                {
                    need.Add(file);
                    info.NeedDownload += file.size;
                }
            }
            if (onList != null)
            {
                onList(need);
            }
            return info;
        }

        public void Start()
        {
            if (!mDisposed && (mState == State.Idle || mState == State.Done))
            {
                mState = State.Check;
            }
        }

        public void Update()
        {
            try
            {
                switch (mState)
                {
                    case State.Check:
                        Check();
                        break;
                    case State.Download:
                        Download();
                        break;
                    case State.Unzip:
                        Unzip();
                        break;
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("MPQUpdater: " + e.Message);
                CloseOutput();
                mState = State.Done;
                Fire(MPQUpdaterEvent.TYPE_ERROR);
            }
        }

        /// <summary>Stops the work; a file half downloaded is dropped.</summary>
        public void Dispose()
        {
            mDisposed = true;
            mState = State.Done;
            CloseOutput();
        }

        void Check()
        {
            mDownloads.Clear();
            mUnzips.Clear();
            TotalDownloadBytes = CurrentDownloadBytes = TotalUnzipBytes = CurrentUnzipBytes = 0;
            foreach (RemoteFileInfo file in ReadList(mVersionUri, out mVersionText))
            {
                if (!InChapter(file))
                {
                    continue;
                }
                if (mRedownload || !IsCurrent(file, mSaveRoot, mBundleRoot))
                {
                    mDownloads.Enqueue(file);
                    TotalDownloadBytes += file.size;
                }
                else
                {
                    QueueUnzip(file);
                }
            }
            long space = MPQDirver.Current.GetAvaliableSpace(mSaveRoot.FullName);
            if (space < TotalDownloadBytes)
            {
                mState = State.Done;
                Fire(MPQUpdaterEvent.TYPE_NOT_ENOUGH_SPACE);
                return;
            }
            if (mDownloads.Count > 0)
            {
                mState = State.Download;
                Fire(MPQUpdaterEvent.TYPE_DOWNLOAD);
                return;
            }
            NextAfterDownload();
        }

        /// <summary>Writes the next piece of the current file; a finished file ends the step.</summary>
        void Download()
        {
            RemoteFileInfo file = mDownloads.Peek();
            FileInfo target = LocalFile(mSaveRoot, file.name);
            if (mOutput == null)
            {
                mData = Serve(new Uri(new Uri(mRemotes[0]), file.name.Replace('\\', '/')));
                if (mData.Length != file.size)
                {
                    throw new IOException(file.name + ": " + mData.Length + " bytes served, " + file.size + " listed");
                }
                target.Directory.Create();
                mOutput = new FileStream(target.FullName + ".tmp", FileMode.Create);
                mOffset = 0;
            }
            int count = Math.Min(BYTES_PER_FRAME, mData.Length - mOffset);
            mOutput.Write(mData, mOffset, count);
            mOffset += count;
            CurrentDownloadBytes += count;
            if (mOffset < mData.Length)
            {
                return;
            }
            mOutput.Dispose();
            mOutput = null;
            File.Move(target.FullName + ".tmp", target.FullName, true);
            mDownloads.Dequeue();
            QueueUnzip(file);
            if (mDownloads.Count == 0)
            {
                NextAfterDownload();
            }
        }

        /// <summary>Unpacks the next pack (one a frame).</summary>
        void Unzip()
        {
            FileInfo pack = mUnzips.Dequeue();
            string target = pack.FullName.Substring(0, pack.FullName.Length - ZIP_EXT.Length);
            using (FileStream input = pack.OpenRead())
            using (GZipStream unzip = new GZipStream(input, CompressionMode.Decompress))
            using (FileStream output = new FileStream(target + ".tmp", FileMode.Create))
            {
                unzip.CopyTo(output);
            }
            File.Move(target + ".tmp", target, true);
            CurrentUnzipBytes += pack.Length;
            if (mUnzips.Count == 0)
            {
                Complete();
            }
        }

        void NextAfterDownload()
        {
            if (mUnzips.Count > 0)
            {
                mState = State.Unzip;
                Fire(MPQUpdaterEvent.TYPE_UNZIP);
                return;
            }
            Complete();
        }

        /// <summary>Keeps the remote list as the local version file, then reports completion.</summary>
        void Complete()
        {
            File.WriteAllText(Path.Combine(mSaveRoot.FullName, mVersionFileName), mVersionText);
            mState = State.Done;
            Fire(MPQUpdaterEvent.TYPE_COMPLETE);
        }

        /// <summary>A downloaded pack waits to be unpacked while its unpacked file is missing.</summary>
        void QueueUnzip(RemoteFileInfo file)
        {
            FileInfo pack = LocalFile(mSaveRoot, file.name);
            if (!DoNotUnzip && !string.IsNullOrEmpty(ZIP_EXT) && file.name.EndsWith(ZIP_EXT) && pack.Exists
                && !File.Exists(pack.FullName.Substring(0, pack.FullName.Length - ZIP_EXT.Length)))
            {
                mUnzips.Enqueue(pack);
                TotalUnzipBytes += pack.Length;
            }
        }

        /// <summary>All chapters when the index is negative, else files tagged with a chapter up to it.</summary>
        bool InChapter(RemoteFileInfo file)
        {
            int chapter;
            return mChapterIndex < 0 || (int.TryParse(file.userdata, out chapter) && chapter <= mChapterIndex);
        }

        void Fire(int type)
        {
            if (!mDisposed && mListener != null)
            {
                mListener.onEvent(this, new MPQUpdaterEvent(type));
            }
        }

        void CloseOutput()
        {
            if (mOutput != null)
            {
                string partial = mOutput.Name;
                mOutput.Dispose();
                File.Delete(partial);
                mOutput = null;
            }
        }

        static bool IsCurrent(RemoteFileInfo file, DirectoryInfo saveRoot, DirectoryInfo bundleRoot)
        {
            FileInfo saved = LocalFile(saveRoot, file.name);
            FileInfo packaged = LocalFile(bundleRoot, file.name);
            return (saved.Exists && saved.Length == file.size) || (packaged.Exists && packaged.Length == file.size);
        }

        static FileInfo LocalFile(DirectoryInfo root, string name)
        {
            return new FileInfo(Path.Combine(root.FullName, name.Replace('\\', Path.DirectorySeparatorChar)));
        }

        static List<RemoteFileInfo> ReadList(Uri versionUri, out string text)
        {
            text = System.Text.Encoding.UTF8.GetString(Serve(versionUri));
            List<RemoteFileInfo> list = new List<RemoteFileInfo>();
            foreach (string line in text.Split('\n'))
            {
                string[] parts = line.Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length > 0)
                {
                    list.Add(new RemoteFileInfo { name = parts[0], size = long.Parse(parts[1]), userdata = parts.Length > 2 ? parts[2] : string.Empty });
                }
            }
            return list;
        }

        /// <summary>What the CDN answers for a URL: the file at that path under StreamingAssets.</summary>
        static byte[] Serve(Uri uri)
        {
            string path = Application.streamingAssetsPath + Uri.UnescapeDataString(uri.AbsolutePath);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("404 " + uri);
            }
            return File.ReadAllBytes(path);
        }
    }
}

namespace MPQ
{
    /// <summary>
    /// The platform's answers to the updater (disk space, in bytes). The newest driver made is the
    /// one updaters ask; a game may derive its own.
    /// </summary>
    public class MPQDirver
    {
        internal static MPQDirver Current = new MPQDirver();

        public MPQDirver()
        {
            Current = this;
        }

        public virtual long GetAvaliableSpace(string path)
        {
            return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path))).AvailableFreeSpace;
        }

        public virtual long GetTotalSpace(string path)
        {
            return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path))).TotalSize;
        }
    }
}
