using System;
using System.Linq;
using Clients.Ixtano.Base;
using LazyCache;
using RestSharp;
using Serilog;

namespace Clients.Ixtano.Extensions
{
    public static class RestClientExtensions
    {
        /// <summary>
        /// Serves a cached response while it lives; only successful responses are cached. The key
        /// holds the base URL and the token, so clients for another server or token (the
        /// configurator tests new settings on the shared cache) never get each other's entries.
        /// </summary>
        public static RestResponse<T> CachedExecute<T>(this RestClient client, RestRequest request, ILogger logger, IAppCache appCache, TimeSpan lifetime)
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            var token = (client.Authenticator as Authenticator)?.Token;
            var parameters = string.Join("&", request.Parameters.Select(item => $"{item.Name}={item.Value}"));
            var cacheKey = $"{client.Options.BaseUrl}|{token}|{request.Method}|{request.Resource}?{parameters}";

            if (appCache.Get<RestResponse<T>>(cacheKey) is RestResponse<T> cached)
            {
                logger?.Information("Resource: {Resource} responce get from cache.", request.Resource);
                return cached;
            }

            var response = client.Execute<T>(request);
            if (response.IsSuccessful)
            {
                appCache.Add(cacheKey, response, DateTimeOffset.Now.Add(lifetime));
            }
            else
            {
                logger?.Error(response.ErrorException, "{Method} {Resource} failed: {StatusCode} {ErrorMessage}",
                    request.Method, request.Resource, response.StatusCode, response.ErrorMessage);
            }

            return response;
        }
    }
}
