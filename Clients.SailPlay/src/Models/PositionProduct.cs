/*
 * Product reference inside a cart position, read as a string SKU.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Clients.SailPlay.Models
{
    public class PositionProduct : Base.BaseSailPlayModel
    {
        [JsonProperty("sku")]
        public string Sku { get; set; }
    }
}
