namespace Plugin.SailPlay.App.Models
{
    using System;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Представляет класс для хранения сторнированного заказа
    /// </summary>
    public class StornedOrder
    {
        /// <summary>
        /// Уникальный идентификатор заказа
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Номер заказа
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// Коллекция сторнированных позиций заказа
        /// </summary>
        public ReadOnlyCollection<StornedOrderItem> Items { get; set; }
    }
}
