/*
 * One POS entry from the list and create calls; JSON name, key and active map to PosName, PosKey
 * and IsEnabled.
 */
namespace Clients.ZendeNix.Models
{
    public class PosResponse : ResponseBase
    { 
        [Newtonsoft.Json.JsonProperty("name")]
        public string PosName { get; set; }

        [Newtonsoft.Json.JsonProperty("key")]
        public string PosKey { get; set; }

        [Newtonsoft.Json.JsonProperty("active")]
        public bool IsEnabled { get; set; }
    }
}
