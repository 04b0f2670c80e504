/*
 * Holds one untyped value; Json.NET fills object members with primitives or JToken instances.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Clients.SailPlay.Models
{
    public class UserAttribute
    {
        [JsonProperty("value")]
        public object Value { get; set; }
    }
}
