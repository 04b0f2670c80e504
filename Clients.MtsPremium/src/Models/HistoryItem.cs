using System;
using Newtonsoft.Json;

namespace Clients.MtsPremium.Models
{
    public class HistoryItem
    {
        [JsonProperty("premium_card_id")]
        public Guid PremiumCardId { get; set; }

        [JsonProperty("location_id")]
        public string LocationId { get; set; }

        [JsonProperty("order_id")]
        public Guid OrderId { get; set; }

        [JsonProperty("close_time")]
        public DateTime CloseTime { get; set; }

        [JsonProperty("preferences")]
        public Preference[] Preferences { get; set; }
    }
}
