using Newtonsoft.Json;

namespace Clients.MtsPremium.Models
{
    public class LocationData
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("address")]
        public string Address { get; set; }
    }
}
