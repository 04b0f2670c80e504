/*
 * Purchase record from a purchase reply, with completion state, order number, points change, price
 * and the user and store ids.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Clients.SailPlay.Models
{
    public class PurchaseData : Base.BaseSailPlayModel
    {
        [JsonProperty("is_completed")]
        public bool IsCompleted { get; set; }
        /// <summary>
        /// String here, while HistoryRow reads the same key as int.
        /// </summary>
        [JsonProperty("store_department_id")]
        public string StoreDepartmentId { get; set; }
        /// <summary>
        /// Nullable, so it stays null for an absent or null key, unlike PurchaseDate, which falls
        /// back to default(DateTimeOffset).
        /// </summary>
        [JsonProperty("completed_date")]
        public DateTimeOffset? CompletedDate { get; set; }
        [JsonProperty("order_num")]
        public string OrderNum { get; set; }
        [JsonProperty("points_delta")]
        public decimal PointsDelta { get; set; }
        [JsonProperty("public_key")]
        public string PublicKey { get; set; }
        [JsonProperty("user_id")]
        public string UserId { get; set; }
        [JsonProperty("purchase_date")]
        public DateTimeOffset PurchaseDate { get; set; }
        [JsonProperty("clerk_pin")]
        public string ClerkPin { get; set; }
        [JsonProperty("price")]
        public decimal Price { get; set; }
    }    
}
