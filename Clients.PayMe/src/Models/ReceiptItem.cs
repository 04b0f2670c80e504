using Newtonsoft.Json;

namespace Clients.PayMe.Models
{
    /// <summary>
    /// Позиция чека. Без равенства по значению: одинаковые строки чека не должны сливаться.
    /// </summary>
    public class ReceiptItem
    {
        /// <summary>
        /// ИКПУ
        /// </summary>
        [JsonProperty("code")]
        public string Code { get; set; }
        [JsonProperty("count")]
        public int Count { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("units")]
        public ulong Units { get; set; }
        [JsonProperty("package_code")]
        public string PackageCode { get; set; }
        /// <summary>
        /// В тийинах (сотых долях)
        /// </summary>
        [JsonProperty("price")]
        public int Price { get; set; }
        [JsonProperty("vat_percent")]
        public int VatPercent { get; set; }
    }
}
