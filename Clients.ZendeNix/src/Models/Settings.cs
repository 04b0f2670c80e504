using System;

namespace Clients.ZendeNix.Models
{
    /// <summary>
    /// Настройки сервиса платежей
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Адрес сервера платежной системы
        /// </summary>
        public Uri Server { get; set; }

        /// <summary>
        /// Ключ API
        /// </summary>
        public string ApiKey { get; set; }

        /// <summary>
        /// Токен пользователя
        /// </summary>
        public string UserToken { get; set; }

        /// <summary>
        /// Токен устройства (для виртуальных касс)
        /// </summary>
        public string MachineToken { get; set; }

        /// <summary>
        /// Время жизни операции (в секундах)
        /// </summary>
        public int PayLifetimeInSecond { get; set; }

        /// <summary>
        /// Уникальный ключ кассы (POS)
        /// </summary>
        public string PosKey { get; set; }
    }
}
