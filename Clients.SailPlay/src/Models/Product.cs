/*
 * Outgoing cart line; computed string properties carry the nullable parent number and the modifier
 * flag, so Json.NET leaves those keys out when they are unset.
 */
namespace Clients.SailPlay.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Cart line sent to the service. Id, ParentPositionNum and IsModifier are not serialized
    /// directly.
    /// </summary>
    public class Product
    {
        [JsonProperty("sku")]
        public string Sku { get; set; }
        [JsonProperty("price")]
        public decimal Price { get; set; }
        [JsonProperty("quantity")]
        public decimal Quantity { get; set; }
        [JsonProperty("discount_points")]
        public decimal? DiscountPoints { get; set; }
        /// <summary>
        /// Left out when null, whereas DiscountPoints is written as an explicit null under default
        /// serializer settings.
        /// </summary>
        [JsonProperty("min_price",NullValueHandling =NullValueHandling.Ignore)]
        public decimal? MinPrice { get; set; }
        [JsonIgnore]
        public int? ParentPositionNum { get; set; }
        [JsonIgnore]
        public bool? IsModifier { get; set; }
        [JsonProperty("parent_position_num",NullValueHandling = NullValueHandling.Ignore)]
        public string ParentPositionNumStr
        {
            // Returns the number as text, e.g. 3 becomes "3"; null yields null, and the attribute
            // then drops the key.
            get
            {
                return ParentPositionNum?.ToString();
            }
        }
        [JsonProperty("is_modifer", NullValueHandling = NullValueHandling.Ignore)]
        public string IsModifierStr
        {
            // Maps true to "1", false to "0" and null to null, so an unset flag leaves the key out
            // while an explicit false is still sent.
            get
            {
                
                if(IsModifier == true)
                {
                    return "1";
                }
                else if(IsModifier == null)
                {
                    return null;
                }
                else
                {
                    return "0";
                }
               
            }
        }
        [JsonIgnore]
        public int Id { get; set; }
    }
}
