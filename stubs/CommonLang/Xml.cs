// Stand-in for the maker's base library CommonLang (CommonLang.Xml); see README.
using System.Xml;

namespace CommonLang.Xml
{
    public static class XmlUtil
    {
        public static XmlDocument FromString(string text, bool preserveWhitespace)
        {
            XmlDocument doc = new XmlDocument();
            doc.PreserveWhitespace = preserveWhitespace;
            doc.LoadXml(text);
            return doc;
        }
    }
}
