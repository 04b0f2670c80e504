/*
 * Holds a client's authorization token, location id and terminal id, read by Json.NET from the
 * snake_case JSON keys named in the attributes.
 */
namespace Plugin.SailPlay.App.Helpers.MtsAuthorization.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// Описывает данные для клиента MTS
    /// </summary>
    public class MtsClientData
    {
        [JsonProperty("authorization_token")]
        public string AuthorizationToken { get; set; }

        [JsonProperty("location_id")]
        public string LocationId { get; set; }

        [JsonProperty("terminal_id")]
        public string TerminalId { get; set; }
    }
}
