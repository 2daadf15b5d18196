using System.IO;
using System.Xml.Serialization;

namespace QuavoTo
{
    /// <summary>
    /// XMLのユーティリティ
    /// </summary>
    public static class XmlUtil
    {
        public static T DeserializeXml<T>(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringReader reader = new StringReader(xml))
            {
                return (T)serializer.Deserialize(reader);
            }
        }
    }
}
