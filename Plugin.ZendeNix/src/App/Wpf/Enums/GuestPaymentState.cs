namespace Plugin.ZendeNix.App.Wpf.Enums
{
    /// <summary>
    /// Состояние гостевого экрана оплаты
    /// </summary>
    public enum GuestPaymentState
    {
        Waiting,
        Gratitude,
        Cancel
    }
}
