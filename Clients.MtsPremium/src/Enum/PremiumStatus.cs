namespace Clients.MtsPremium.Enum
{
    public enum PremiumStatus
    {
        /// <summary>
        /// Статус не получен
        /// </summary>
        None = 0,
        Success,
        AttributeAdded
    }
}
