// Stand-in for the maker's scene resource references (ResourceRef.SceneData, Bundle.SceneDataParser):
// a scene config file lists the resources common to the scene; see README.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ResourceRef
{
    public class SceneData
    {
        readonly List<string> mCommonResList = new List<string>();

        public List<string> GetCommonResList()
        {
            return mCommonResList;
        }
    }
}

namespace Bundle
{
    public static class SceneDataParser
    {
        /// <summary>
        /// Reads a binary scene config: an Int32 count, then that many length-prefixed UTF-8 paths
        /// (BinaryWriter's string form). Null when the data is cut short.
        /// </summary>
        public static ResourceRef.SceneData ParserSceneDataByBinary(Stream stream)
        {
            ResourceRef.SceneData data = new ResourceRef.SceneData();
            BinaryReader reader = new BinaryReader(stream, Encoding.UTF8);
            try
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    data.GetCommonResList().Add(reader.ReadString());
                }
            }
            catch (EndOfStreamException)
            {
                return null;
            }
            return data;
        }
    }
}
