/*
 * Cart section of a purchase reply, holding applied and possible marketing actions, a CartData
 * totals block and recommendation strings under the same keys that CalcResponceContent reads.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Clients.SailPlay.Models
{
    public class PurchaseCart
    {
        [JsonProperty("marketing_actions_applied")]
        public ReadOnlyCollection<MarketingAction> MarketingActionsApplied { get; set; }
        [JsonProperty("possible_marketing_actions")]
        public ReadOnlyCollection<MarketingAction> PossibleMarketingActions { get; set; }
        [JsonProperty("cart")]
        public CartData Cart { get; set; }
        [JsonProperty("recommendations")]
        public ReadOnlyCollection<string> Recommendations { get; set; }
    }
}
