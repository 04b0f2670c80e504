/*
 * Plugin settings bound from snake_case keys in config.json; extended logging defaults on when the
 * key is absent.
 */
using Newtonsoft.Json;

namespace Plugin.ZendeNix.App.Models
{
    /// <summary> 
    /// Файл конфигурации 
    /// </summary>
    public class PluginConfig : IPluginConfig
    {
        [JsonProperty("enabled_extended_logging")]
        public bool IsEnabledExtendedLogging { get; set; } = true;

        [JsonProperty("update_server")]
        public string UpdateServer { get; set; }
    }
}
