/*
 * Receipt contents sent as params.detail: the receipt type and the list of item lines.
 */
using System.Collections.Generic;
using Clients.PayMe.Enums;
using Newtonsoft.Json;

namespace Clients.PayMe.Models
{
    public class ReceiptDetail
    {
        [JsonProperty("receipt_type")]
        public ReceiptType ReceiptType { get; set; }
        [JsonProperty("items")]
        public List<ReceiptItem> Items { get; set; }
    }
}
