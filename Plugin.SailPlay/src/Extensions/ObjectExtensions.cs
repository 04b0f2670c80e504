/*
 * Serializes any object to a JSON string, or a class instance to an XML string.
 */
namespace Plugin.SailPlay.App.Extensions;

using System;
using System.IO;

using Newtonsoft.Json;

public static class ObjectExtensions
{
    public static string ToJson(this object source,
        Formatting formatting = Formatting.Indented)
    {
        var settings = new JsonSerializerSettings
        {
            Formatting = formatting,
            NullValueHandling = NullValueHandling.Include,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            PreserveReferencesHandling = PreserveReferencesHandling.None,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        // A null source gives an empty string rather than "null". Reference loops are skipped
        // instead of throwing, and null members are still written out.
        return source is null ? string.Empty : JsonConvert.SerializeObject(source, settings);
    }

    public static string ToXml<T>(this T source)
        where T : class
    {
        // The serializer is built for the static type T, not for the runtime type of source.
        var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
        using (var stringWriter = new StringWriter())
        {
            xmlSerializer.Serialize(stringWriter, source);

            return stringWriter.ToString();
        }
    }
}
