using Newtonsoft.Json;

namespace Plugin.ZendeNix.App.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Returns null for an empty string or a JSON null.
        /// </summary>
        public static T GetObjectFromJson<T>(this string source) where T : class
        {
            return JsonConvert.DeserializeObject<T>(source);
        }
    }
}
