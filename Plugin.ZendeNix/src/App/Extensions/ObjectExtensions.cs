using Newtonsoft.Json;

namespace Plugin.ZendeNix.App.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// A null source gives an empty string, not "null"; reference loops are skipped instead of
        /// throwing.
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

            return source is null ? string.Empty : JsonConvert.SerializeObject(source, settings);
        }
    }
}
