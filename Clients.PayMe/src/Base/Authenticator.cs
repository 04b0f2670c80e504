/*
 * Adds an X-Auth header to each request sent through a RestClient that uses this authenticator,
 * with the value taken from the config's GetXAuthValue extension; BaseClient installs it on every
 * client it builds.
 */
using System;
using System.Threading.Tasks;
using Clients.PayMe.Extensions;
using Clients.PayMe.Interfaces;
using RestSharp;
using RestSharp.Authenticators;
using Serilog;

namespace Clients.PayMe.Base
{
    public class Authenticator : IAuthenticator
    {
        private const string AuthHeaderName = "X-Auth";
        private readonly ILogger _logger;
        private readonly IPayMeConfig _payMeConfig;

        public Authenticator(IPayMeConfig payMeConfig, ILogger logger)
        {
            _payMeConfig = payMeConfig;
            _logger = logger;
        }

        public ValueTask Authenticate(RestClient client, RestRequest request)
        {
            if (client == null)
            {
                return default;
            }

            if (request == null)
            {
                return default;
            }

            // A failure while building the header is logged and swallowed, so the request is still
            // sent, only without the X-Auth header.
            try
            {
                request.AddHeader(AuthHeaderName, _payMeConfig.GetXAuthValue());
                return default;
            }
            catch (Exception e)
            {
                _logger?.Error(e, e.Message);
                return default;
            }
        }
    }
}
