namespace Plugin.SailPlay.App.Models
{
    using System;

    /// <summary>
    /// Представляет класс для хранения сторнированной услуги
    /// </summary>
    public class StornedOrderItem
    {
        /// <summary>
        /// Уникальный идентификатор позиции
        /// </summary>
        public Guid Id { get; set; }
    }
}
