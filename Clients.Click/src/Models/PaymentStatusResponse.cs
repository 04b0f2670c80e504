using Clients.Click.Enums;
using Newtonsoft.Json;

namespace Clients.Click.Models
{
    /// <summary>
    /// Inherits error_code, and the client returns this object only when that code is 0.
    /// </summary>
    public class PaymentStatusResponse : ClickResponse
    {
        [JsonProperty("payment_id")]
        public string PaymentId { get; set; }

        [JsonProperty("payment_status")]
        public PaymentStatus PaymentStatus { get; set; }
    }
}
