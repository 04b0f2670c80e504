/*
 * Adds a bearer Authorization header from the shared config to each request; with a blank token it
 * logs and returns a faulted ValueTask instead of throwing.
 */
using System;
using System.Threading.Tasks;
using Clients.BraveNia.Models;
using RestSharp;
using RestSharp.Authenticators;
using Serilog;

namespace Clients.BraveNia.Clients;

public class DeliveryClientAuthenticator : IAuthenticator
{
    private readonly INorvimexClientConfig NorvimexClientConfig;
    
    private const string AccessTokenHeaderKey = "Authorization";
    
    public DeliveryClientAuthenticator(INorvimexClientConfig config)
    {
        NorvimexClientConfig = config;
    }

    public ValueTask Authenticate(RestClient client, RestRequest request)
    {

        try
        {
            // The token is read on every call, so changing the config's AccessToken after the
            // client is built takes effect on later requests.
            if (string.IsNullOrWhiteSpace(NorvimexClientConfig.AccessToken))
            {
                throw new UnauthorizedAccessException("Авторизационный токен пустой");
            }

            request.AddHeader(AccessTokenHeaderKey, $"Bearer {NorvimexClientConfig.AccessToken}");
            return default;
        }

        catch (Exception e)
        {
            Log.Error(e, e.Message);
            return new ValueTask(Task.FromException(e));
        }
    }

}
