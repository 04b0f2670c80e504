/*
 * Cart totals block read from calc and purchase replies, with per-position lines, text blocks and
 * an extra points delta nested as ExtraPoints.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Clients.SailPlay.Models
{
    public class CartData : Base.BaseSailPlayModel
    {
        [JsonProperty("positions_count")]
        public int PositionsCount { get; set; }
        [JsonProperty("extra_points")]
        public ExtraPoints ExtraPoints { get; set; }
        [JsonProperty("total_points")]
        public int TotalPoints { get; set; }
        [JsonProperty("text_blocks")]
        public ReadOnlyCollection<PurchaseCartTextBlock> TextBlocks { get; set; }
        [JsonProperty("total_price")]
        public decimal TotalPrice { get; set; }
        [JsonProperty("total_discount_points_max_for_user")]
        public int TotalDiscountPointsMaxForUser { get; set; }
        /// <summary>
        /// With no JsonProperty attribute, Json.NET binds this to a key named after the property
        /// and matches it case-insensitively when reading, so a lowercase positions key fills it.
        /// </summary>
        public ReadOnlyCollection<PurchaseCartPosition> Positions { get; set; }
        [JsonProperty("total_discount_points_max")]
        public int TotalDiscountPointsMax { get; set; }
    }
}
