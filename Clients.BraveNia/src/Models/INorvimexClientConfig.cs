/*
 * Token and base URL that DeliveryClientBase and its authenticator read.
 */
namespace Clients.BraveNia.Models;

public interface INorvimexClientConfig
{
    string AccessToken { get; set; }
    string ApiUrl { get; set; }
}
