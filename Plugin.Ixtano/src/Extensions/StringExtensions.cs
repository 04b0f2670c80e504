/*
 * Parses JSON and XML strings back into typed objects and wraps text in a "qrcode" print element.
 * It is used for config files, order external data and receipt markup.
 */
using Newtonsoft.Json;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Plugin.Ixtano.App.Extensions
{
    public static class StringExtensions
    {
        public static T FromJson<T>(this string source) where T : class
        {
            return JsonConvert.DeserializeObject<T>(source);
        }

        public static T FromXml<T>(this string value)
        {
            using var reader = new StringReader(value);
            var xmlSerializer = new XmlSerializer(typeof(T));
            // With a null resolver, no external resources named in the XML are loaded while
            // reading.
            var settings = new XmlReaderSettings { XmlResolver = null };
            var xmlReader = XmlReader.Create(reader, settings);
            return (T)xmlSerializer.Deserialize(xmlReader);
        }

        /// <summary>
        /// The text becomes the element content, with fixed medium size and medium error
        /// correction. For example, "abc" gives &lt;qrcode size="medium"
        /// correction="medium"&gt;abc&lt;/qrcode&gt;.
        /// </summary>
        public static XElement GetQrCode(this string source)
        {
            return new XElement("qrcode",
                new XAttribute("size", "medium"),
                new XAttribute("correction", "medium"),
                source);
        }
    }
}
