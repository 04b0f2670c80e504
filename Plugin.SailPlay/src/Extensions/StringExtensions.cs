/*
 * Deserializes strings from JSON or XML into typed objects, and turns blank strings into null.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Plugin.SailPlay.App.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// JsonConvert.DeserializeObject throws ArgumentNullException on a null source.
        /// </summary>
        public static T FromJson<T>(this string source) where T : class
        {
            return JsonConvert.DeserializeObject<T>(source);
        }

        public static T FromXml<T>(this string value)
        {
            using (TextReader stringReader = new StringReader(value))
            {
                var serializer = new XmlSerializer(typeof(T));

                // With a null XmlResolver, the reader does not fetch external resources that the
                // XML refers to.
                var xmlReaderSettings = new XmlReaderSettings
                {
                    XmlResolver = null
                };

                using (var xmlReader = XmlReader.Create(stringReader, xmlReaderSettings))
                {
                    return (T)serializer.Deserialize(xmlReader);
                }
            }
        }

        /// <summary>
        /// Null for a null, empty or blank string, else the string itself.
        /// </summary>
        public static string NullIfWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value) ? null : value;
        }
    }
}
