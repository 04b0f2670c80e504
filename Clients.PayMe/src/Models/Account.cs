using Newtonsoft.Json;

namespace Clients.PayMe.Models
{
    /// <summary>
    /// Реквизиты заказа, по которым чек связан с заказом.
    /// </summary>
    public class Account
    {
        [JsonProperty("order_id")]
        public string OrderId { get; set; }
        [JsonProperty("loan_id")]
        public string LoanId { get; set; }
        [JsonProperty("payment_id")]
        public string PaymentId { get; set; }
    }
}
