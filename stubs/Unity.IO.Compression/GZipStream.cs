// Stand-in for the Unity.IO.Compression plug-in (GZipStream, CompressionMode); hands on to System.IO.Compression; see README.
using System.IO;

namespace Unity.IO.Compression
{
    public enum CompressionMode
    {
        Decompress,
        Compress
    }

    public class GZipStream : System.IO.Compression.GZipStream
    {
        public GZipStream(Stream stream, CompressionMode mode)
            : base(stream, mode == CompressionMode.Decompress ? System.IO.Compression.CompressionMode.Decompress : System.IO.Compression.CompressionMode.Compress)
        {
        }
    }
}
