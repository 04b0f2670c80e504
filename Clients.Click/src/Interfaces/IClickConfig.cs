namespace Clients.Click.Interfaces
{
    /// <summary>
    /// Settings of the Click merchant service: its address, the ids of the service and merchant,
    /// and the merchant user id and secret key that prove the caller.
    /// </summary>
    public interface IClickConfig
    {
        string Server { get; set; }

        int ServiceId { get; set; }

        int MerchantId { get; set; }

        string SecretKey { get; set; }

        int MerchantUserId { get; set; }
    }
}
