namespace Clients.ZendeNix.Models
{
    /// <summary>
    /// The payment figures the server reports once an operation is paid.
    /// </summary>
    public class DataPay
    {
        /// <summary>
        /// Изначальная сумма к оплате, запрошенная на создание операции
        /// </summary>
        [Newtonsoft.Json.JsonProperty("start_cost")]
        public decimal StartCost { get; set; }

        /// <summary>
        /// Эквивалентная сумма, фактически оплаченная.
        /// Может отличаться от start_cost при оплате с двойной конверсией валют
        /// </summary>
        [Newtonsoft.Json.JsonProperty("cost")]
        public decimal Cost { get; set; }

        /// <summary>
        /// Размер списанных внешних чаевых из суммы к оплате
        /// </summary>
        [Newtonsoft.Json.JsonProperty("tips")]
        public decimal Tips { get; set; }

        /// <summary>
        /// Размер списанного кэшбека, начисленного кассиром клиенту ранее
        /// </summary>
        [Newtonsoft.Json.JsonProperty("cashback_spend")]
        public decimal CashbackSpend { get; set; }

        /// <summary>
        /// Размер начисленного клиенту кэшбека
        /// </summary>
        [Newtonsoft.Json.JsonProperty("cashback_client")]
        public decimal CashbackClient { get; set; }

        /// <summary>
        /// Курс валюты эквайринга и валюты операции
        /// </summary>
        [Newtonsoft.Json.JsonProperty("eqv")]
        public decimal Eqv { get; set; }

        /// <summary>
        /// Итоговая эквивалентная сумма, фактически оплаченная.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("total_cost")]
        public decimal TotalCost { get; set; }
    }
}
