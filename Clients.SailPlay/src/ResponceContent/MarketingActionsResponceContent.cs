/*
 * Reply body listing marketing actions as a read-only collection of MarketingAction under
 * marketing_actions.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Clients.SailPlay.ResponceContent
{
    public class MarketingActionsResponceContent : Base.BaseSailPlayResponceContent
    {
        [JsonProperty("marketing_actions")]
        public ReadOnlyCollection<Models.MarketingAction> MarketingActions { get; set; }
    }
}
