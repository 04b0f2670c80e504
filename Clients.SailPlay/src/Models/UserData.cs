/*
 * User profile reply with identity and contact fields, a Gender enum, an optional birth date, a
 * nested UserPoints balance and a history list of HistoryRow entries.
 */
using Clients.SailPlay.Base;
using Clients.SailPlay.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;

namespace Clients.SailPlay.Models
{
    public class UserData : BaseSailPlayResponceContent
    {
        [JsonProperty("last_name")]
        public string LastName { get; set; }
        [JsonProperty("first_name")]
        public string FirstName { get; set; }
        [JsonProperty("middle_name")]
        public string MiddleName { get; set; }
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("origin_user_id")]
        public string OriginUserId { get; set; }
        /// <summary>
        /// Converted by Json.NET's default enum handling, which accepts either numbers or member
        /// names.
        /// </summary>
        [JsonProperty("sex")]
        public Gender Sex { get; set; }
        [JsonProperty("phone")]
        public string Phone { get; set; }
        [JsonProperty("referral_promocode")]
        public string ReferralPromocode { get; set; }
        /// <summary>
        /// Nullable, so a missing or null birth date stays null.
        /// </summary>
        [JsonProperty("birth_date")]
        public DateTime? BirthDate { get; set; }
        [JsonProperty("email")]
        public string Email { get; set; }
        [JsonProperty("auth_hash")]
        public string AuthHash { get; set; }
        /// <summary>
        /// Null when the points key is absent, so check it before reading totals.
        /// </summary>
        [JsonProperty("points")]
        public UserPoints Points { get; set; }
        [JsonProperty("history")]
        public ReadOnlyCollection<HistoryRow> History { get; set; }
    }

    /// <summary>
    /// Point counters as plain integers; any key that is missing reads as 0.
    /// </summary>
    public class UserPoints
    {
        [JsonProperty("spent_extra")]
        public int SpentExtra { get; set; }
        [JsonProperty("confirmed")]
        public int Confirmed { get; set; }
        [JsonProperty("total")]
        public int Total { get; set; }
        [JsonProperty("spent")]
        public int Spent { get; set; }
        [JsonProperty("unconfirmed")]
        public int Unconfirmed { get; set; }
    }
}
