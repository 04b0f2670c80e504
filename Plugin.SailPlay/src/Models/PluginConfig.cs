namespace Plugin.SailPlay.App.Models
{
    using Plugin.SailPlay.App.Interfaces;
    using System.Xml.Serialization;

    /// <summary>
    /// Конфиг 
    /// </summary>
    public class PluginConfig : IPluginConfig
    {
        /// <summary>
        /// Должен ли плагин выводить в лог расширенные сообщения
        /// </summary>
        [XmlElement]
        public bool IsEnabledExtendedLogging { get; set; } = true;

        /// <summary>
        /// Должен ли плагин включить списание бонусов при получении оплаты гостем
        /// </summary>
        [XmlElement]
        public bool EnabledBonusWriteOff { get; set; } = true;

        /// <summary>
        /// Должен ли плагин включить обаработку приёма чеков из формата PDF
        /// </summary>
        [XmlElement]
        public bool EnabledChequeProcessor { get; set; } = true;

        /// <summary>
        /// Должен ли плагин включить интеграцию с "МТС Premium"
        /// </summary>
        [XmlElement]
        public bool EnabledMtsPremium { get; set; } = true;

        /// <summary>
        /// Адрес сервера обновления
        /// </summary>
        [XmlElement]
        public string UpdateServer { get; set; }

        /// <summary>
        /// Адрес API сервера SailPlay
        /// </summary>
        [XmlElement]
        public string SailPlayServer { get; set; }

        /// <summary>
        /// Id кассового отдела, к которому подключен СайлПлей и с которого списаны бонусы/промо чеки
        /// </summary>
        [XmlElement]
        public int StoreDepartmentKey { get; set; }

        /// <summary>
        /// Id кассового отдела, к которому подключен СайлПлей и с которого списаны бонусы/промо чеки
        /// </summary>
        [XmlElement]
        public int StoreDepartmentId { get; set; }

        /// <summary>
        /// PIN-код, задаётся в административной консоли SailPlay
        /// </summary>
        [XmlElement]
        public int PinCode { get; set; }

        /// <summary>
        /// Конфигурация '<see cref="PluginConfig"/>' по умолчанию
        /// </summary>
        public static PluginConfig Default => new PluginConfig
        {
            UpdateServer = "https://plugin.update-server.example",
            IsEnabledExtendedLogging = true,
            EnabledBonusWriteOff = false,
            EnabledMtsPremium = true,
            EnabledChequeProcessor = true,
            SailPlayServer = "https://sailplay.ru",
            PinCode = 0,
            StoreDepartmentId = 0,
            StoreDepartmentKey = 0,
        };
    }
}
