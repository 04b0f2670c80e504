/*
 * Marketing action shared by the calc, balance, promocode and cart replies, carrying a status,
 * message texts, rewards, a string attribute map, an end date and optional remaining amounts.
 */
using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Clients.SailPlay.Models
{
    public class MarketingAction : Base.BaseSailPlayModel
    {
        [JsonProperty("status")]
        public int Status { get; set; }
        [JsonProperty("client_msg")]
        public string ClientMsg { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("service_msg")]
        public string ServiceMsg { get; set; }
        [JsonProperty("rewards")]
        public ReadOnlyCollection<Reward> Rewards { get; set; }
        [JsonProperty("attributes")]
        public ReadOnlyDictionary<string, string> Attributes { get; set; }
        [JsonProperty("alias")]
        public string Alias { get; set; }
        /// <summary>
        /// A missing till_date leaves default(DateTimeOffset), not null.
        /// </summary>
        [JsonProperty("till_date")]
        public DateTimeOffset TillDate { get; set; }
        /// <summary>
        /// The three remaining amounts are nullable, so an absent or null key stays null and can be
        /// told apart from a real zero.
        /// </summary>
        [JsonProperty("remaining_count")]
        public decimal? RemainingCount { get; set; }
        [JsonProperty("remaining_quantity")]
        public decimal? RemainingQuantity { get; set; }
        [JsonProperty("remaining_discount")]
        public decimal? RemainingDiscount { get; set; }
    }
}
