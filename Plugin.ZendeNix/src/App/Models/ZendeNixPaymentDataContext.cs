namespace Plugin.ZendeNix.App.Models
{
    /// <summary>
    /// Контекст оплаты для передачи данных в/из достоеврый QR-код.
    /// Необходимо обеспечить сериализуемость класса.
    /// </summary>
    public class ZendeNixPaymentDataContext
    {
        /// <summary>
        /// Set only by the payment popup callbacks. Stored as JSON in the payment context, so the
        /// properties must stay serializable.
        /// </summary>
        public bool IsPaid { get; set; }
        
        /// <summary>
        /// True only when the payment was confirmed by hand.
        /// </summary>
        public bool IsOffline { get; set; }
        
        // Токен
        public string SaleToken { get; set; }
        
        // Сумма по которой прошел платёж
        public decimal ResultSum { get; set; }
    }
}
