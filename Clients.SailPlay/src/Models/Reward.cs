/*
 * One reward of a MarketingAction; CalcResponceContent.GetGifts turns each GUID in Skus into a
 * Gift priced at GiftPrice.
 */
using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Clients.SailPlay.Models
{
    public class Reward
    {
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("gift_price")]
        public decimal GiftPrice { get; set; }
        [JsonProperty("skus")]
        public ReadOnlyCollection<Guid> Skus { get; set; }
    }
}
