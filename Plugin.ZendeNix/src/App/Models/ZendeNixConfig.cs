/*
 * Payment service settings read from the same config.json by snake_case keys. Absent keys keep the
 * initializers, such as a 600-second payment lifetime.
 */
using Newtonsoft.Json;
using System;

namespace Plugin.ZendeNix.App.Models
{
    /// <summary> 
    /// Класс файла конфигурации 
    /// </summary>
    public class ZendeNixConfig : IZendeNixConfig
    {
        [JsonProperty("fps_server")]
        public string Server { get; set; }

        [JsonProperty("fps_api_key")]
        public string ApiKey { get; set; }

        [JsonProperty("fps_user_token")]
        public string UserToken { get; set; }
        
        /// <summary>
        /// ConfigManager overwrites this after parsing with the key file's content or null, so a
        /// value here in config.json is not kept.
        /// </summary>
        [JsonProperty("fps_pos_key")]
        public string PosKey { get; set; }
        
        [JsonProperty("machine_token")]
        public string MachineToken { get; set; }
        
        [JsonProperty("pay_lifetime_in_second")]
        public int PayLifetimeInSecond { get; set; } = (int)TimeSpan.FromMinutes(10).TotalSeconds;

        /// <summary>
        /// With no initializer, an absent key leaves this null rather than false.
        /// </summary>
        [JsonProperty("enabled_logo")]
        public bool? EnabledLogo { get; set; }

        [JsonProperty("manual_payment")]
        public bool ManualPayment { get; set; } = false;
        
        [JsonProperty("enable_voice_template")]
        public bool? UseVoiceTemplate { get; set; } = true;
    }
}
