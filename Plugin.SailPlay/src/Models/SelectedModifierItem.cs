namespace Plugin.SailPlay.App.Models
{
    using System;

    /// <summary>
    /// Модель данных для таблицы выбранного модификатора товара
    /// </summary>
    public class SelectedModifierItem
    {
        /// <summary>
        /// Имя модификатора
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Id модификатора
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Максимальное количество
        /// </summary>
        public int MaxCount { get; set; }

        /// <summary>
        /// Количество
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// Id группы модификатора
        /// </summary>
        public Guid ModifierGroup { get; set; }
    }
}
