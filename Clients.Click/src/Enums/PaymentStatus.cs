namespace Clients.Click.Enums
{
    public enum PaymentStatus
    {
        /// <summary>
        /// Счёт выставлен, оплаты ещё нет
        /// </summary>
        Waiting = 0,
        Confirmed = 1,
        Reversed = 2
    }
}
