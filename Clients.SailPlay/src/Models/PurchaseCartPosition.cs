/*
 * One cart line as the service returns it, pairing category and product SKU wrappers with original
 * and new prices, point figures, a quantity and a position number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Clients.SailPlay.Models
{
    public class PurchaseCartPosition
    {
        [JsonProperty("positions_count")]
        public int PositionsCount { get; set; }
        /// <summary>
        /// Category and Product stay null when their keys are absent, so read Sku through a null
        /// check.
        /// </summary>
        [JsonProperty("category")]
        public PositionCategory Category { get; set; }
        [JsonProperty("product")]
        public PositionProduct Product { get; set; }
        [JsonProperty("employee_id")]
        public string EmployeeId { get; set; }
        [JsonProperty("discount_points_max")]
        public decimal DiscountPointsMax { get; set; }
        [JsonProperty("price")]
        public decimal Price { get; set; }
        [JsonProperty("new_price")]
        public decimal NewPrice { get; set; }
        [JsonProperty("num")]
        public int Num { get; set; }
        /// <summary>
        /// Decimal, so fractional quantities deserialize without rounding.
        /// </summary>
        [JsonProperty("quantity")]
        public decimal Quantity { get; set; }
        [JsonProperty("points_rate")]
        public decimal PointsRate { get; set; }
        [JsonProperty("discount_points")]
        public decimal DiscountPoints { get; set; }
        [JsonProperty("points")]
        public decimal Points { get; set; }
    }   
}
