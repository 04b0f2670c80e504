/*
 * Receipt read back from result.receipt: its id and its current state.
 */
using Clients.PayMe.Enums;
using Newtonsoft.Json;

namespace Clients.PayMe.Models
{
    public class Receipt
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("state")]
        public ReceiptState State { get; set; }
    }
}
