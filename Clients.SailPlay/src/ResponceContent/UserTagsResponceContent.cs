/*
 * Reply body listing user tag events as a read-only collection of Models.UserTag under events.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Clients.SailPlay.ResponceContent
{
    public class UserTagsResponceContent : Base.BaseSailPlayResponceContent
    {
        [JsonProperty("events")]
        public ReadOnlyCollection<Models.UserTag> Events { get; set; }
    }
}
