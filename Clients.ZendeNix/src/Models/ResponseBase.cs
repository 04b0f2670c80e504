/*
 * Code and error fields shared by every service reply; the payment client's catch blocks fill them
 * with Code Error and CodeError None.
 */
using Clients.ZendeNix.Enums;

namespace Clients.ZendeNix.Models
{
    public class ResponseBase
    {
        [Newtonsoft.Json.JsonProperty("code")]
        public ResponseCode Code { get; set; }

        [Newtonsoft.Json.JsonProperty("CodeError")]
        public ResponseCodeError CodeError { get; set; }

        [Newtonsoft.Json.JsonProperty("error")]
        public string Error { get; set; }
    }
}
