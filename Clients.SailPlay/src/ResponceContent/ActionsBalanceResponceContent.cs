/*
 * Balance reply body holding marketing action info as a read-only list of MarketingAction under
 * marketing_actions_info.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Clients.SailPlay.ResponceContent
{
    public class ActionsBalanceResponceContent : Base.BaseSailPlayResponceContent
    {
        [JsonProperty("marketing_actions_info")]
        public ReadOnlyCollection<Models.MarketingAction> MarketingActionInfo { get; set; }
    }
}
