/*
 * Reply body carrying a single sms_code value as a string.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Clients.SailPlay.ResponceContent
{
    public class SmsCodeResponceContent : Base.BaseSailPlayResponceContent
    {
        [JsonProperty("sms_code")]
        public string SmsCode { get; set; }
    }
}
