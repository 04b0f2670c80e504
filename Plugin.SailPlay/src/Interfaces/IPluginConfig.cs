namespace Plugin.SailPlay.App.Interfaces
{
    /// <summary>
    /// Plugin settings; instances are built in PluginContextModule.
    /// </summary>
    public interface IPluginConfig
    {
        /// <summary>
        /// Включено ли расширенное логирование в плагине
        /// </summary>
        bool IsEnabledExtendedLogging { get; set; }


        /// <summary>
        /// Сервер обновления плагина
        /// </summary>
        string UpdateServer { get; set; }


        /// <summary>
        /// Сервер SailPlay
        /// </summary>
        string SailPlayServer { get; set; }


        /// <summary>
        /// Использовать ли списание бонусов в SailPlay
        /// </summary>
        bool EnabledBonusWriteOff { get; set; }


        /// <summary>
        /// Включен ли МТС Премиум
        /// </summary>
        bool EnabledMtsPremium { get; set; }


        /// <summary>
        /// Id отдела, в котором раскладывается стоимость товаров при оплате скидкой SailPlay
        /// </summary>
        int StoreDepartmentId { get; set; }


        /// <summary>
        /// Код отдела, в котором раскладывается стоимость товаров при оплате скидкой SailPlay
        /// </summary>
        int StoreDepartmentKey { get; set; }


        /// <summary>
        /// Пин код
        /// </summary>
        int PinCode { get; set; }

        /// <summary>
        /// Использовать ли функционал настраиваемой фискализации
        /// </summary>
        bool EnabledChequeProcessor { get; set; }
    }
}
