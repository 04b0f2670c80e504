/*
 * Purchase reply body pairing a PurchaseData record with a PurchaseCart; either stays null when
 * its key is absent.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Clients.SailPlay.ResponceContent
{
    public class PurchaseResponceContent : Base.BaseSailPlayResponceContent
    {
        [JsonProperty("purchase")]
        public Models.PurchaseData Purchase { get; set; }
        [JsonProperty("cart")]
        public Models.PurchaseCart Cart { get; set; }
    }
}
