/*
 * Base shape for items carrying an id and a name, mapped from the JSON fields "id" and "name".
 */
using Newtonsoft.Json;

namespace Clients.SailPlay.Base
{
    public class BaseSailPlayModel
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
