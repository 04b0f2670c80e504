/*
 * One row of UserData.History, combining an action with its date, completion flag, point changes
 * and order details.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Clients.SailPlay.Models
{
    public class HistoryRow : Base.BaseSailPlayModel
    {
        [JsonProperty("action")]
        public string Action { get; set; }
        [JsonProperty("action_date")]
        public DateTimeOffset ActionDate { get; set; }
        [JsonProperty("is_completed")]
        public bool IsCompleted { get; set; }
        [JsonProperty("points_delta")]
        public int PointsDelta { get; set; }
        [JsonProperty("order_num")]
        public string OrderNum { get; set; }
        [JsonProperty("price")]
        public decimal Price { get; set; }
        [JsonProperty("debited_points_delta")]
        public int DebitedPointsDelta { get; set; }
        /// <summary>
        /// Typed as int here, so a non-numeric value fails deserialization, while PurchaseData
        /// reads the same key as a string.
        /// </summary>
        [JsonProperty("store_department_id")]
        public int StoreDepartmentId { get; set; }
    }
}
