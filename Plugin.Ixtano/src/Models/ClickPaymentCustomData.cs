/*
 * JSON shape for Click payment data: the guest's phone and the Click payment id.
 */
using Newtonsoft.Json;

namespace Plugin.Ixtano.App.Models
{
    public sealed class ClickPaymentCustomData
    {
        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("payment_id")]
        public string PaymentId { get; set; }
    }
}
