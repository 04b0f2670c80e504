/*
 * Exposes one settable minute count for the payment waiting period.
 */
namespace Plugin.Ixtano.App.Interfaces
{
    public interface IIxtanoPluginConfig
    {
        int WaitingForPaymentInMinutes { get; set; }
    }
}
