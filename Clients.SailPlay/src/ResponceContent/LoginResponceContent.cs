/*
 * Login reply body with a token string and an enabled flag that reads false when absent.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Clients.SailPlay.ResponceContent
{
    public class LoginResponceContent : Base.BaseSailPlayResponceContent
    {
        [JsonProperty("token")]
        public string Token { get; set; }
        [JsonProperty("enabled")]
        public bool Enabled { get; set; }
    }
}
