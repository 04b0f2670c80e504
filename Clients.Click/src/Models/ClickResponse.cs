using Newtonsoft.Json;

namespace Clients.Click.Models
{
    /// <summary>
    /// Every answer of the service; error code 0 means success.
    /// </summary>
    public class ClickResponse
    {
        [JsonProperty("error_code")]
        public int ErrorCode { get; set; }

        [JsonProperty("error_note")]
        public string ErrorNote { get; set; }
    }
}
