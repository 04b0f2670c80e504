/*
 * Converts objects to JSON or XML text and turns arbitrary values into unsigned or signed
 * integers, logging and yielding zero when conversion fails. The JSON and XML outputs feed order
 * external data and the XML config files.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.IO;
using System.Xml.Serialization;

namespace Plugin.Ixtano.App.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Null values stay in the output as explicit nulls, and reference loops are skipped
        /// instead of throwing.
        /// </summary>
        public static string ToJson(this object source, Formatting formatting = Formatting.Indented)
        {
            var settings = new JsonSerializerSettings
            {
                Formatting = formatting,
                NullValueHandling = NullValueHandling.Include,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                PreserveReferencesHandling = PreserveReferencesHandling.None,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
            };

            // A null source gives an empty string, not the JSON text "null".
            return source == null ?
                string.Empty :
                JsonConvert.SerializeObject(source, settings);
        }

        /// <summary>
        /// Serializes using the static type T rather than the runtime type, so members declared
        /// only on a subclass are not written.
        /// </summary>
        public static string ToXml<T>(this T source) where T : class
        {
            var xmlSerializer = new XmlSerializer(typeof(T));
            using (var textWriter = new StringWriter())
            {
                xmlSerializer.Serialize(textWriter, source);
                return textWriter.ToString();
            }
        }

        /// <summary>
        /// Null gives 0. Strings are parsed and numbers are converted, so negative or out-of-range
        /// input lands in the catch and also gives 0.
        /// </summary>
        public static UInt64 TryToUlongParse(this object src)
        {
            try
            {
                return src == null ? 0 : Convert.ToUInt64(src);
            }
            catch
            {
                // The value is logged but the exception itself is not, so the cause is lost from
                // the log.
                Log.Error("Не удалось преобразовать {Value} в {Type}", src, "UInt64");
                return 0;
            }
        }
        
        /// <summary>
        /// Returns an int, rounded like Convert. Null or an unconvertible value
        /// gives 0.
        /// </summary>
        public static int TryToInt32Parse(this object src)
        {
            try
            {
                return src == null ? 0 : Convert.ToInt32(src);
            }
            catch
            {
                Log.Error("Не удалось преобразовать {Value} в {Type}", src, "Int32");
                return 0;
            }
        }
    }
}
