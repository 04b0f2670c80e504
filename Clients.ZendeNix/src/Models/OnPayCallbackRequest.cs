namespace Clients.ZendeNix.Models
{
    /// <summary>
    /// The message that identifies an operation on the callback channel.
    /// </summary>
    public class OnPayCallbackRequest
    {
        /// <summary>
        /// уникальный id операции
        /// </summary>
        [Newtonsoft.Json.JsonProperty("sale_token")]
        public string SaleToken { get; set; }
    }
}
