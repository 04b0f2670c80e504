/*
 * Extra purchase fields whose JSON, when serialized, mixes always-present values, nullable values
 * written as null, and optional strings that disappear when null.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Clients.SailPlay.Models
{
    public class PurchaseAttributes
    {
        
        [JsonProperty("payment_type")]
        public string PaymentType { get; set; }

        [JsonProperty("delivery_type")]
        public string DeliveryType { get; set; }

        /// <summary>
        /// Non-nullable, so an unset value is written as DateTime.MinValue rather than being left
        /// out.
        /// </summary>
        [JsonProperty("open_date_time")]
        public DateTime OpenDateTime { get; set; }

        /// <summary>
        /// This and the next three nullable fields have no NullValueHandling, so with default
        /// settings they are sent as explicit nulls.
        /// </summary>
        [JsonProperty("close_sate_time")]
        public DateTime? CloseDateTime { get; set; }

        [JsonProperty("cashier_id")]
        public Guid? CashierId { get; set; }

        [JsonProperty("waiter_id")]
        public Guid? WaiterId { get; set; }

        [JsonProperty("before_total_points")]
        public int? BeforeTotalPoints { get; set; }

        /// <summary>
        /// Null strings from here on are left out of the JSON entirely.
        /// </summary>
        [JsonProperty("not_discount", NullValueHandling =NullValueHandling.Ignore)]
        public string NotDiscount { get; set; }

        [JsonProperty("timeout", NullValueHandling = NullValueHandling.Ignore)]
        public string Timeout { get; set; }

        [JsonProperty("premium", NullValueHandling = NullValueHandling.Ignore)]
        public string Premium { get; set; }

        [JsonProperty("source", NullValueHandling = NullValueHandling.Ignore)]
        public string Source { get; set; }

    }
}
