/*
 * Shared setup for PayMe clients: builds one RestClient aimed at the configured server, with the
 * X-Auth authenticator and Newtonsoft JSON, and keeps the config, logger and cache for subclasses
 * such as ReceiptClient.
 */
using System;
using System.Net;
using Clients.PayMe.Interfaces;
using LazyCache;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;

namespace Clients.PayMe.Base
{
    public abstract class BaseClient
    {
        protected BaseClient(IPayMeConfig payMeConfig, ILogger logger = null, IAppCache appCache = null)
        {
            PayMeConfig = payMeConfig;
            Logger = logger;
            // This is a static, process-wide setting, so building any client changes it for every
            // ServicePoint connection in the process.
            ServicePointManager.UseNagleAlgorithm = false;
            // Five seconds gives a 5000 ms timeout, and deserialization errors stay in the
            // response instead of being thrown.
            var options = new RestClientOptions()
            {
                BaseUrl = new Uri(PayMeConfig.Server),
                MaxTimeout = (int) TimeSpan.FromSeconds(5).TotalMilliseconds,
                FollowRedirects = true,
                MaxRedirects = 2,
                ThrowOnDeserializationError = false,
                Expect100Continue = true
            };

            RestClient = new RestClient(options)
            {
                Authenticator = new Authenticator(PayMeConfig, Logger),
            };
            RestClient.UseNewtonsoftJson();
            AppCache = appCache ?? new CachingService();
        }

        public IPayMeConfig PayMeConfig { get; }

        public RestClient RestClient { get; set; }

        public IAppCache AppCache { get; }
        public ILogger Logger { get; }
    }
}
