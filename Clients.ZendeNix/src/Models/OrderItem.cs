namespace Clients.ZendeNix.Models
{
    /// <summary>
    /// One fiscal receipt line; the line total is Amount times Price, for example 2 × 150.00 =
    /// 300.00.
    /// </summary>
    public class OrderItem
    {
        /// <summary>
        /// Наименование позиции
        /// </summary>
        [Newtonsoft.Json.JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// Количество позиции
        /// </summary>
        [Newtonsoft.Json.JsonProperty("amount")]
        public decimal Amount { get; set; }

        /// <summary>
        /// Цена за 1 позиции
        /// </summary>
        [Newtonsoft.Json.JsonProperty("price")]
        public decimal Price { get; set; }
    }
}
