/*
 * Pairs a string value with a MarketingAction, as listed in CartData.TextBlocks.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Clients.SailPlay.Models
{    
    public class PurchaseCartTextBlock
    {
        [JsonProperty("marketing_action")]
        public MarketingAction MarketingAction { get; set; }
        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
