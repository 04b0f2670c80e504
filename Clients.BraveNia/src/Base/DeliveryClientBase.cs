/*
 * Gives delivery clients one shared RestClient, built at construction from the config's ApiUrl,
 * with Newtonsoft JSON and a bearer-token authenticator reading that same config.
 */
using Clients.BraveNia.Clients;
using Clients.BraveNia.Models;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;

namespace Clients.BraveNia.Base;

public abstract class DeliveryClientBase
{
    public RestClient RestClient { get; set; }
    
    protected DeliveryClientBase(INorvimexClientConfig norvimexClientConfig)
    {
        RestClient = new RestClient(norvimexClientConfig.ApiUrl) { Authenticator = new DeliveryClientAuthenticator(norvimexClientConfig) }.UseNewtonsoftJson();
    }
}
