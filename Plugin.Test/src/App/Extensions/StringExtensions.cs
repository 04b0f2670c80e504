/*
 * Parses text back into objects, XML through XmlSerializer for T and JSON through Newtonsoft.Json,
 * matching ObjectExtensions' ToXML and ToJson.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Plugin.Test.App.Extensions
{
    public static class StringExtensions 
    {
        public static T GetObjectFromXML<T>(this string source) where T : class
        {
            var serializer = new XmlSerializer(typeof(T));

            using (StringReader sr = new StringReader(source))
            {
                // The reader ignores DTD declarations and has no resolver, so it loads no external
                // resources while the serializer reads.
                var settings = new XmlReaderSettings() { DtdProcessing =  DtdProcessing.Ignore, XmlResolver = null};
                using (var reader = XmlReader.Create(sr, settings))
                {
                    return (T)serializer.Deserialize(reader); 
                }
            }
        }
        
        public static T GetObjectFromJson<T>(this string source) where T : class
        {
            return JsonConvert.DeserializeObject<T>(source);
        }
    }    
}
