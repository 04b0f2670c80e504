namespace Plugin.SailPlay.App.Models
{
    /// <summary>
    /// Модель данных для таблицы истории заказов
    /// </summary>
    public class OrderHistory
    {
        /// <summary>
        /// Id записи в таблице <see cref="OrderHistory"/>
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Дата заказа
        /// </summary>
        public string Date { get; set; }

        /// <summary>
        /// Время заказа
        /// </summary>
        public string Time { get; set; }

        /// <summary>
        /// Номер заказа
        /// </summary>
        public string OrderNum { get; set; }

        /// <summary>
        /// Сумма заказа
        /// </summary>
        public string OrderPrice { get; set; }
    }
}
