/*
 * User attributes reply with three named lists, keyed in JSON by names that contain spaces. Each
 * entry's value gives a reference type and a comma-separated id string, which GetSkus splits into
 * separate SKUs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Clients.SailPlay.ResponceContent
{
    public class UserAttributesResponceContent : Base.BaseSailPlayResponceContent
    {
        [JsonProperty("result")]
        public UserAttributesResult Result { get; set; }        
    }

    public class UserAttributesResult
    {
        [JsonProperty("Favourite Dish")]
        public List<UserAttributesResultValue> FavouriteDish { get; set; }
        [JsonProperty("Recommended Dish")]
        public List<UserAttributesResultValue> RecommendedDish { get; set; }
        [JsonProperty("Bonus Dish")]
        public List<UserAttributesResultValue> BonusDish { get; set; }
    }

    public class UserAttributesResultValue
    {
        [JsonProperty("value")]
        public UserAttributesResultValueData Value { get; set; }
    }

    public class UserAttributesResultValueData
    {
        [JsonProperty("ref_type")]
        public string RefType { get; set; }
        [JsonProperty("ref_id")]
        public string RefId { get; set; }
        public IEnumerable<string> GetSkus()
        {
            try
            {
                // Removes spaces and splits on commas, e.g. "a1, b2,c3" gives a1, b2 and c3, while
                // "a1,,b2" keeps an empty middle entry. A null RefId throws inside the try, is
                // logged and yields an empty sequence.
                return RefId.Replace(" ", "").Split(',').AsEnumerable();
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, ex.Message);
                return Enumerable.Empty<string>();
            }
        }
    }
}
