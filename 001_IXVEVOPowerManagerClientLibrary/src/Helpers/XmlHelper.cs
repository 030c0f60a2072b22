using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace IXVEVO.PowerManagerClientLibrary.Helpers
{
    /// <summary>
    /// Converts the firmware's XML to and from the model classes.
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>
        /// Serializes a value in the given encoding; the firmware takes its XML without a declaration.
        /// </summary>
        public static string SerializeToXmlString<T>(T value, Encoding encoding, bool omitXmlDeclaration)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = encoding, OmitXmlDeclaration = omitXmlDeclaration }))
                {
                    new XmlSerializer(typeof(T)).Serialize(writer, value);
                }

                stream.Position = 0;
                using (var reader = new StreamReader(stream, encoding))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public static T DeserializeFromXmlString<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
