/*
 * Plain settable holder for the delivery API token and base URL.
 */
namespace Clients.BraveNia.Models;

public class NorvimexClientConfig : INorvimexClientConfig
{
    public string AccessToken { get; set; }
    public string ApiUrl { get; set; }
}
