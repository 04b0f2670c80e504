using Newtonsoft.Json;

namespace Clients.MtsPremium.Models
{
    /// <summary>
    /// A guest preference sent with a history item.
    /// </summary>
    public class Preference
    {
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
