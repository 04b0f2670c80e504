namespace Clients.ZendeNix.Models
{
    /// <summary>
    /// The payment notice from the callback channel; unlike CheckPaymentResponse, Result is not
    /// nullable here.
    /// </summary>
    public class OnPayCallbackResponce
    {
        /// <summary>
        /// уникальный id операции
        /// </summary>
        [Newtonsoft.Json.JsonProperty("sale_token")]
        public string SaleToken { get; set; }

        /// <summary>
        /// Признак оплаты
        /// </summary>
        [Newtonsoft.Json.JsonProperty("result")]
        public bool Result { get; set; }

        /// <summary>
        /// Данные по платежу
        /// </summary>
        [Newtonsoft.Json.JsonProperty("data_pay")]
        public DataPay DataPay { get; set; }
    }
}
