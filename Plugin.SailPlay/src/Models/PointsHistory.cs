namespace Plugin.SailPlay.App.Models
{
    using Plugin.SailPlay.App.Helpers;
    using System;

    /// <summary>
    /// Модель данных для таблицы истории начислений/списаний баллов
    /// </summary>
    public class PointsHistory
    {
        /// <summary>
        /// Id записи в таблице <see cref="PointsHistory"/>
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Дата начала работы таймера
        /// </summary>
        public DateTime? DateTime { get; set; }

        /// <summary>
        /// Имя системного модуля, откуда триггерится начисление баллов
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Имя действия в SailPlay
        /// </summary>
        public string Action { get; set; }

        /// <summary>
        /// Номер заказа
        /// </summary>
        public string OrderNum { get; set; }

        /// <summary>
        /// Представляет строку с изменённым количеством баллов
        /// </summary>
        public string DeltaPointsString => DeltaPoints.HasValue ? string.Format(CultureHelper.GetCultureString("string_delta_points"), DeltaPoints) : string.Empty;

        /// <summary>
        /// Количество баллов начисленное в триггере
        /// </summary>
        public int? DeltaPoints { get; set; }

        /// <summary>
        /// Название начисления в истории начислений/списаний
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Описание начисления в истории начислений/списаний
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Представляет строку с текущим количеством баллов
        /// </summary>
        public string CurrentPointBalanceString => CurrentPointBalance.HasValue ? string.Format(CultureHelper.GetCultureString("string_delta_points"), CurrentPointBalance) : string.Empty;

        /// <summary>
        /// Текущий баланс
        /// </summary>
        public int? CurrentPointBalance { get; set; }
    }
}
