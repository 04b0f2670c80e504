using System.Collections.Generic;
using Newtonsoft.Json;

namespace Clients.Click.Models
{
    /// <summary>
    /// Fiscal data of a paid payment; Cash is the order sum in hundredths.
    /// </summary>
    public class FiscalRequest
    {
        [JsonProperty("service_id")]
        public int ServiceId { get; set; }

        [JsonProperty("payment_id")]
        public string PaymentId { get; set; }

        [JsonProperty("cash")]
        public int Cash { get; set; }

        [JsonProperty("items")]
        public List<FiscalItem> Items { get; set; }
    }
}
