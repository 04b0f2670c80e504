/*
 * Status-check reply: sale token, numeric status, a nullable result left null by the client's
 * error path, and payment amounts in DataPay.
 */
namespace Clients.ZendeNix.Models
{
    public class CheckPaymentResponse : ResponseBase
    {
        [Newtonsoft.Json.JsonProperty("sale_token")]
        public string SaleToken { get; set; }

        [Newtonsoft.Json.JsonProperty("status")]
        public short Status { get; set; }

        [Newtonsoft.Json.JsonProperty("result")]
        public bool? Result { get; set; }

        [Newtonsoft.Json.JsonProperty("data_pay")]
        public DataPay DataPay { get; set; }
    }
}
