/*
 * Reply to creating a payment: QR key, the sale token that later check and return calls take, and
 * socket connection data.
 */
namespace Clients.ZendeNix.Models
{
    public class CreateResponse : ResponseBase 
    {
        [Newtonsoft.Json.JsonProperty("qrKey")]
        public string QrKey { get; set; }

        [Newtonsoft.Json.JsonProperty("sale_token")]
        public string SaleToken { get; set; }

        [Newtonsoft.Json.JsonProperty("data_socket")]
        public SocketData DataSocket { get; set; }
    }
}
