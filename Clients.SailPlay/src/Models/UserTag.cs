/*
 * Holds a user tag read from JSON, with Newtonsoft mapping each snake_case key to a property.
 */
using Newtonsoft.Json;
using System;

namespace Clients.SailPlay.Models
{
    public class UserTag
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("is_category")]
        public bool? IsCategory { get; set; }
        [JsonProperty("update_date")]
        public DateTimeOffset? UpdateDate { get; set; }
        [JsonProperty("kind")]
        public string Kind { get; set; }
        /// <summary>
        /// This and the other non-nullable members take their default value when the key is
        /// missing, but an explicit JSON null makes Newtonsoft's deserialization fail.
        /// </summary>
        [JsonProperty("create_date")]
        public DateTimeOffset CreateDate { get; set; }
        [JsonProperty("key")]
        public string Key { get; set; }
        [JsonProperty("is_chains_event")]
        public bool IsChainsEvent { get; set; }
        [JsonProperty("sender_name")]
        public string SenderName { get; set; }
        [JsonProperty("is_campaigns_event")]
        public bool IsCampaignsEvent { get; set; }
        [JsonProperty("parent_id")]
        public string ParentId { get; set; }
        [JsonProperty("sender_templates_vars_help")]
        public string SenderTemplatesVarsHelp { get; set; }
        [JsonProperty("category_color")]
        public string CategoryColor { get; set; }
        [JsonProperty("is_future")]
        public bool IsFuture { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
