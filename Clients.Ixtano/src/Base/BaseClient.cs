/*
 * Base for the service clients: sets up a RestSharp client with a base URL, bearer authentication
 * and Newtonsoft JSON, plus a cache that subclasses pass to their cached calls.
 */
using System;
using System.Net;
using LazyCache;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;

namespace Clients.Ixtano.Base
{
    public abstract class BaseClient
    {
        /// <summary>
        /// RestClient для доступа к сервису
        /// </summary>
        public RestClient RestClient { get; set; }
        public IAppCache AppCache { get; }

        public ILogger Logger { get; }
        

        protected BaseClient(string token, string url, ILogger logger = null,
            IAppCache appCache = null)
        {
            Logger = logger;
            // This is a process-wide static setting, reapplied each time any client is
            // constructed.
            ServicePointManager.UseNagleAlgorithm = false;
            // The 60,000 ms client-wide timeout sits above the 30-second per-request timeouts that
            // subclasses set.
            var restOptions = new RestClientOptions
            {
                BaseUrl = new Uri(url),
                MaxTimeout = (int)TimeSpan.FromSeconds(60).TotalMilliseconds,
                FollowRedirects = true,
                MaxRedirects = 2,
                ThrowOnDeserializationError = false,
                Expect100Continue = true
            };
            RestClient = new RestClient(restOptions)
            {
                Authenticator = new Authenticator(token, Logger)
            };
            RestClient.UseNewtonsoftJson();
            // Without an injected cache, each client gets its own CachingService, so cached
            // responses are not shared between client instances.
            AppCache = appCache ?? new CachingService();
        }
    }
}
