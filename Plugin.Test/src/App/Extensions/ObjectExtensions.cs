/*
 * Turns any object into text: JSON through Newtonsoft.Json with fixed settings, or XML through
 * XmlSerializer for the static type T. StringExtensions parses these strings back.
 */
using Newtonsoft.Json;
using System.IO;
using System.Xml.Serialization;

namespace Plugin.Test.App.Extensions
{
    public static class ObjectExtensions 
    {
        public static string ToJson(this object source, Formatting formatting = Formatting.Indented)
        {
            // Reference loops are skipped instead of throwing, null members are still written, and
            // no $id/$ref metadata is added.
            var serializerSettings = new JsonSerializerSettings
                                     {
                                         Formatting = formatting,
                                         NullValueHandling = NullValueHandling.Include,
                                         ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                                         PreserveReferencesHandling = PreserveReferencesHandling.None,
                                         ObjectCreationHandling = ObjectCreationHandling.Replace
                                     };
            
            // A null source gives an empty string, not the JSON literal null.
            return source == null ? string.Empty : JsonConvert.SerializeObject(source, serializerSettings);
        }

        public static string ToXML<T>(this T source) where T : class
        {
            var xmlSerializer = new XmlSerializer(typeof(T));

            using (var sw = new StringWriter())
            {
                xmlSerializer.Serialize(sw, source);
                return sw.ToString();
            }
        }
    }    
}
