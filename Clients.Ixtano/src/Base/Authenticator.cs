/*
 * Adds a bearer token header to each outgoing RestSharp request for the service clients, logging
 * rather than rethrowing any failure while doing so.
 */
using System;
using System.Threading.Tasks;
using RestSharp;
using RestSharp.Authenticators;
using Serilog;

namespace Clients.Ixtano.Base
{
    public class Authenticator : IAuthenticator
    {
        private readonly string _token;
        private readonly ILogger _logger;

        /// <summary>
        /// Part of the cache key in RestClientExtensions.CachedExecute.
        /// </summary>
        internal string Token => _token;

        public Authenticator(string token, ILogger logger)
        {
            _token = token;
            _logger = logger;
        }
        /// <summary>
        /// Always returns a completed ValueTask; a null client or request leaves the request
        /// untouched.
        /// </summary>
        public ValueTask Authenticate(RestClient client, RestRequest request)
        {
            if (client == null) return default;
            if (request == null) return default;
            try
            {
                request.AddHeader("Authorization", $"Bearer {_token}");
                return default;
            }
            catch (Exception e)
            {
                // The logger is null-conditional, so a client built without a logger still ends up
                // here without throwing.
                _logger?.Error(e, "Ошибка авторизации: {ErrorMessage}", e.Message);
                return default;
            }
        }
    }
}
