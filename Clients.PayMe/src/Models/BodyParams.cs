/*
 * One params shape serves every receipts method. Each property is a reference or a nullable type
 * marked Ignore, so unset fields are dropped: setting only Id and Phone gives
 * {"id":...,"phone":...}. Amount is int?, so an amount of 0 tiyin is still sent.
 */
using Newtonsoft.Json;

namespace Clients.PayMe.Models
{
    /// <summary>
    /// Параметры метода; незаданные поля не отправляются.
    /// </summary>
    public class BodyParams
    {
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }
        /// <summary>
        /// В тийинах (сотых долях)
        /// </summary>
        [JsonProperty("amount", NullValueHandling = NullValueHandling.Ignore)]
        public int? Amount { get; set; }
        [JsonProperty("account", NullValueHandling = NullValueHandling.Ignore)]
        public Account Account { get; set; }
        [JsonProperty("detail", NullValueHandling = NullValueHandling.Ignore)]
        public ReceiptDetail Detail { get; set; }
        [JsonProperty("phone", NullValueHandling = NullValueHandling.Ignore)]
        public string Phone { get; set; }
    }
}
