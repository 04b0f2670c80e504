using Newtonsoft.Json;

namespace Clients.Click.Models
{
    /// <summary>
    /// Tin is sent as text, so leading zeros are kept.
    /// </summary>
    public class CommissionInfo
    {
        /// <summary>
        /// ИНН организации
        /// </summary>
        [JsonProperty("tin")]
        public string Tin { get; set; }
    }
}
