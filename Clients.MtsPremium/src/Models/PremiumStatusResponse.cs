using Clients.MtsPremium.Enum;
using Newtonsoft.Json;

namespace Clients.MtsPremium.Models
{
    public class PremiumStatusResponse
    {
        [JsonProperty("status")]
        public PremiumStatus Status { get; set; }
    }
}
