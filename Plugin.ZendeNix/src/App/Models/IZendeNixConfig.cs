namespace Plugin.ZendeNix.App.Models
{
    /// <summary>
    /// Настройки подключения к ZendeNix (config.json и файл ключа кассы)
    /// </summary>
    public interface IZendeNixConfig
    {
        string Server { get; }

        string ApiKey { get; }

        string UserToken { get; }

        /// <summary>
        /// Set by the register settings dialog after the key file is saved.
        /// </summary>
        string PosKey { get; set; }

        string MachineToken { get; }

        int PayLifetimeInSecond { get; }

        bool? EnabledLogo { get; }

        bool ManualPayment { get; }

        bool? UseVoiceTemplate { get; }
    }
}
