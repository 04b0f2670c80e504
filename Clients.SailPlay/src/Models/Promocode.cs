/*
 * Promocode entry from the promocodes reply, with lists of possible and applied marketing actions
 * and a nested PromocodeGroup holding status, type and enabled flags.
 */
using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Clients.SailPlay.Models
{
    public class Promocode
    {
        /// <summary>
        /// Missing boolean or counter keys leave false or 0, which reads the same as an explicit
        /// false or 0.
        /// </summary>
        [JsonProperty("can_be_applied")]
        public bool CanBeApplied { get; set; }
        [JsonProperty("number")]
        public string Number { get; set; }
        [JsonProperty("order_num")]
        public string OrderNum { get; set; }
        [JsonProperty("possible_marketing_action")]
        public ReadOnlyCollection<MarketingAction> PossibleMarketingAction { get; set; }
        [JsonProperty("marketing_action")]
        public ReadOnlyCollection<MarketingAction> MarketingAction { get; set; }
        [JsonProperty("receipted_count")]
        public int ReceiptedCount { get; set; }
        [JsonProperty("applied_count")]
        public int AppliedCount { get; set; }
        [JsonProperty("applied_times")]
        public int AppliedTimes { get; set; }
        [JsonProperty("is_expired")]
        public bool IsExpired { get; set; }
        [JsonProperty("is_referral")]
        public bool IsReferral { get; set; }
        [JsonProperty("is_published")]
        public bool IsPublished { get; set; }
        [JsonProperty("group")]
        public PromocodeGroup Group { get; set; }
    }

    /// <summary>
    /// Extends Base.BaseSailPlayModel; Status and Type stay raw integers with no enum mapping here.
    /// </summary>
    public class PromocodeGroup : Base.BaseSailPlayModel
    {
        [JsonProperty("status")]
        public int Status { get; set; }
        /// <summary>
        /// The C# names add an Is prefix that the JSON keys apply_items_once and enabled lack, so
        /// renaming these properties does not change the wire format.
        /// </summary>
        [JsonProperty("apply_items_once")]
        public bool IsApplyItemsOnce { get; set; }
        [JsonProperty("enabled")]
        public bool IsEnabled { get; set; }
        [JsonProperty("type")]
        public int Type { get; set; }
    }
}
