namespace Plugin.SailPlay.App.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// Представляет класс для хранения дополнительных данных заказа
    /// </summary>
    public class OrderExternalData<T>
    {
        /// <summary>
        /// Представляет данные хранимые ключем в дополнительных данных
        /// </summary>
        [JsonProperty("data")]
        public T Data { get; set; }
    }
}
