namespace Plugin.SailPlay.App.Models
{
    using Clients.SailPlay.Models;
    using Newtonsoft.Json;
    using System;

    /// <summary>
    /// Представляет класс для хранения информации о подписке пользователя
    /// </summary>
    public class SubscriptionItem
    {
        /// <summary>
        /// Название
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Описание
        /// </summary>
        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Период, в который действует подписка
        /// </summary>
        [JsonProperty("period")]
        public int Period { get; set; }

        /// <summary>
        /// Начало срока действия
        /// </summary>
        [JsonProperty("start_time")]
        public DateTimeOffset StartTime { get; set; }

        /// <summary>
        /// Осталось дней
        /// </summary>
        [JsonProperty("days_left")]
        public int DaysLeft { get; set; }

        /// <summary>
        /// Конец срока действия
        /// </summary>
        [JsonProperty("end_time")]
        public DateTimeOffset EndTime { get; set; }

        /// <summary>
        /// Создать модель данных о подписке на основании входящего в систему акций и тэгов сегментации
        /// </summary>
        /// <param name="action">Информация об акции</param>
        /// <param name="tag">Информация о тэге сегментации</param>
        public static SubscriptionItem Create(Clients.SailPlay.Models.MarketingAction action, UserTag tag)
        {
            // The start is the tag's creation date. The "period" attribute must hold an integer,
            // otherwise int.Parse throws.
            return Create(action.Name, action.Description, int.Parse(action.Attributes["period"]), tag.CreateDate);
        }

        /// <summary>
        /// Создать модель данных о подписке на основании входящего в систему акций и тэгов сегментации
        /// </summary>
        /// <param name="name">Название</param>
        /// <param name="description">Описание</param>
        /// <param name="period">Период действия подписки</param>
        /// <param name="startTime">Дата начала активации подписки</param>
        public static SubscriptionItem Create(string name, string description, int period, DateTimeOffset startTime)
        {
            // The period is counted in days from the start.
            var endTime = startTime.AddDays(period);
            // Computed once at creation, so it does not change as time passes. Days truncates
            // toward zero: 2.9 days left gives 2, and 1.5 days past the end gives -1.
            var daysLeft = (endTime - DateTimeOffset.Now).Days;
            return new SubscriptionItem
            {
                Name = name,
                Description = description,
                Period = period,
                StartTime = startTime,
                EndTime = endTime,
                DaysLeft = daysLeft
            };
        }
    }
}
