namespace Plugin.ZendeNix.App.Models
{
    /// <summary>
    /// Общие настройки плагина (config.json)
    /// </summary>
    public interface IPluginConfig
    {
        bool IsEnabledExtendedLogging { get; }

        string UpdateServer { get; }
    }
}
