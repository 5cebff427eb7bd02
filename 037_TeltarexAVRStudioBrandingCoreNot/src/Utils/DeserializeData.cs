/*
 * Turns an XML string into an object with XmlSerializer. The generic form casts the result of the
 * type-based form, and the provider uses it to read the downloaded update description.
 */
namespace Teltarex.AVRStudio.Branding.CoreNotificationProvider.Utils
{
    using System;
    using System.Xml;
    using System.Xml.Serialization;
    using System.IO;

    public class DeserializeData
    {
        public static object DeserializeInfoFromString(string xmlData, Type type)
        {
            XmlSerializer deserializer = new XmlSerializer(type);
            using (TextReader textReader = new StringReader(xmlData))
            using (XmlReader xmlReader = XmlReader.Create(textReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                return deserializer.Deserialize(xmlReader);
            }
        }

        public static T DeserializeInfoFromString<T>(string xmlData)
        {
            return (T)DeserializeInfoFromString(xmlData, typeof(T));
        }
    }
}
