namespace Plugin.SailPlay.App.Models
{
    /// <summary>
    /// Модель данных для таблицы истории скидок и привилегий в чеке
    /// </summary>
    public class PrivilegeItem
    {
        /// <summary>
        /// Описание скидки или привилегии
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Приставка к сумме
        /// </summary>
        public string CountPrefix { get; set; }

        /// <summary>
        /// Сумма скидки или привилегии
        /// </summary>
        public int Count { get; set; }
    }
}
