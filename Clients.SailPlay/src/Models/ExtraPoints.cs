/*
 * Wraps the single decimal delta that CartData reads under its extra_points key.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Clients.SailPlay.Models
{
    public class ExtraPoints
    {
        [JsonProperty("points_delta")]
        public decimal PointsDelta { get; set; }
    }
}
