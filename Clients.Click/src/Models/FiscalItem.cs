using Newtonsoft.Json;

namespace Clients.Click.Models
{
    /// <summary>
    /// One line of the fiscal receipt; money in hundredths.
    /// </summary>
    public class FiscalItem
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Код ИКПУ
        /// </summary>
        [JsonProperty("spic")]
        public string Spic { get; set; }

        [JsonProperty("units")]
        public ulong Units { get; set; }

        [JsonProperty("package_code")]
        public string PackageCode { get; set; }

        /// <summary>
        /// Price and Amount are in hundredths: 12.50 is sent as 1250. Being unsigned, they cannot
        /// be negative.
        /// </summary>
        [JsonProperty("price")]
        public ulong Price { get; set; }

        [JsonProperty("amount")]
        public ulong Amount { get; set; }

        /// <summary>
        /// A whole percent, for example 12.
        /// </summary>
        [JsonProperty("vat_percent")]
        public int VatPercent { get; set; }

        [JsonProperty("vat")]
        public ulong Vat { get; set; }

        [JsonProperty("commission_info")]
        public CommissionInfo CommissionInfo { get; set; }
    }
}
