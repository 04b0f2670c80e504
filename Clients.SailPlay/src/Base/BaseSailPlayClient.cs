/*
 * Builds the shared HTTP setup that each derived endpoint client reuses. It creates a RestSharp
 * client aimed at the configured server, with a 5-second timeout, up to two redirects, Newtonsoft
 * JSON and an authenticator that attaches credentials. It also provides an in-memory cache. The
 * constructor also turns off Nagle's algorithm through ServicePointManager.
 */
using Clients.SailPlay.Models;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using System;
using System.Net;
using LazyCache;

namespace Clients.SailPlay.Base
{
    /// <summary>
    /// Base client for accessing sail-play
    /// </summary>
    public abstract class BaseSailPlayClient
    {
        public RestClient RestClient { get; private set; }
        public SailPlayConfig SailPlayConfig { get; private set; }
        public IAppCache AppCache { get; private set; }
        protected BaseSailPlayClient(SailPlayConfig sailPlayConfig)
        {
            SailPlayConfig = sailPlayConfig;
            // This is a static, process-wide flag, so it is not limited to requests made by this
            // client.
            ServicePointManager.UseNagleAlgorithm = false;
            var restClientOptions = new RestClientOptions
            {
                BaseUrl = new Uri(SailPlayConfig.Server),
                MaxTimeout = (int)TimeSpan.FromSeconds(5).TotalMilliseconds,
                FollowRedirects = true,
                MaxRedirects = 2,
                ThrowOnDeserializationError = false,
                Expect100Continue = true
            };

            // The authenticator is attached to the client itself, so it runs for every request
            // executed through RestClient in derived classes.
            RestClient = new RestClient(restClientOptions)
            {
                Authenticator = new SailPlayAuthenticator(sailPlayConfig)
            };
            RestClient.UseNewtonsoftJson();
            // Derived clients hand AppCache to CachedExecute for their read endpoints.
            AppCache = new CachingService();
        }
    }
}
