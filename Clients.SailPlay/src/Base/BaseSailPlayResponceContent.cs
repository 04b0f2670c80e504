/*
 * Common envelope for service replies: a status parsed from the JSON "status" string, plus
 * optional message text.
 */
using Clients.SailPlay.Enums;
using Newtonsoft.Json;

namespace Clients.SailPlay.Base
{
    /// <summary>
    /// Incoming data from SailPlay
    /// </summary>
    public class BaseSailPlayResponceContent
    {
        [JsonProperty("status")]
        public ResponceStatus Status { get; set; }
        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
