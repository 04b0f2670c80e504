/*
 * JSON shape for PayMe payment data: the guest's phone and the receipt id.
 */
using Newtonsoft.Json;

namespace Plugin.Ixtano.App.Models
{
    public sealed class PayMePaymentCustomData
    {
        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("receipt_id")]
        public string ReceiptId { get; set; }
    }
}
