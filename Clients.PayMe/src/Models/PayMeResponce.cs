using Clients.PayMe.Enums;
using Newtonsoft.Json;

namespace Clients.PayMe.Models
{
    /// <summary>
    /// Ответ сервиса: либо result, либо error.
    /// </summary>
    public class PayMeResponce
    {
        [JsonProperty("result")]
        public PayMeResult Result { get; set; }
        [JsonProperty("error")]
        public PayMeError Error { get; set; }
    }

    /// <summary>
    /// Fields by method: receipt (create, cancel, get), success (send), state (check).
    /// </summary>
    public class PayMeResult
    {
        [JsonProperty("receipt")]
        public Receipt Receipt { get; set; }
        [JsonProperty("success")]
        public bool? Success { get; set; }
        [JsonProperty("state")]
        public ReceiptState State { get; set; }
    }

    public class PayMeError
    {
        [JsonProperty("code")]
        public int Code { get; set; }
        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
