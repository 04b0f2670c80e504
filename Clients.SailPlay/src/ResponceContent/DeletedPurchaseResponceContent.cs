/*
 * Reply body for a deleted purchase, carrying its id and order number as strings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Clients.SailPlay.ResponceContent
{
    public class DeletedPurchaseResponceContent : Base.BaseSailPlayResponceContent
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("order_num")]
        public string OrderNum { get; set; }
    }
}
