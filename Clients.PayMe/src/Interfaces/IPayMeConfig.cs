/*
 * Connection settings; BaseClient reads Server as the RestClient's absolute base URL.
 */
namespace Clients.PayMe.Interfaces
{
    public interface IPayMeConfig
    {
        string Server { get; set; }

        string CashRegisterId { get; set; }

        string CashRegisterPassword { get; set; }
    }
}
