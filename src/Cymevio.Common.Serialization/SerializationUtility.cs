/*
 * Converts objects to and from XML in memory with XmlSerializer.
 */
using System.IO;
using System.Xml.Serialization;

namespace Cymevio.Common.Serialization
{
    public static class SerializationUtility
    {
        // Returns the XML of data as type T, rewound to position 0.
        public static MemoryStream SerializeXml<T>(object data)
        {
            var ms = new MemoryStream();
            new XmlSerializer(typeof(T)).Serialize(ms, data);
            ms.Position = 0;
            return ms;
        }

        public static T DeserializeXml<T>(Stream data)
        {
            // Rewinds first, so the stream must be seekable, and reading always starts at its
            // beginning.
            data.Position = 0;
            return (T)new XmlSerializer(typeof(T)).Deserialize(data);
        }
    }
}
