/*
 * Reply body holding a read-only list of Promocode entries under the promocodes key.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Clients.SailPlay.ResponceContent
{
    public class PromocodesResponceContent : Base.BaseSailPlayResponceContent
    {
        [JsonProperty("promocodes")]
        public ReadOnlyCollection<Models.Promocode> Promocodes { get; set; }
    }
}
