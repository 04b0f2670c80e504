using System;
using System.Threading.Tasks;
using Clients.MtsPremium.Extensions;
using Clients.MtsPremium.Interfaces;
using Clients.MtsPremium.Models;
using LazyCache;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;

namespace Clients.MtsPremium.Clients
{
    /// <summary>
    /// Client of the MTS Premium service. Paths are relative to IMtsConfig.Server; every request
    /// carries "Authorization: Bearer {AuthorizationToken}". Failures come back as responses, not
    /// exceptions.
    /// </summary>
    public class PremiumClient : IPremiumClient
    {
        private const string PremiumStatusPath = "premium/{linkId}";
        private const string LocationPath = "locations/{locationId}";
        private const string HistoryPath = "history";

        /// <param name="appCache">Null gives the client a cache of its own.</param>
        public PremiumClient(IMtsConfig mtsConfig, IAppCache appCache)
        {
            MtsConfig = mtsConfig;
            AppCache = appCache ?? new CachingService();

            var options = new RestClientOptions
            {
                BaseUrl = new Uri(MtsConfig.Server),
                MaxTimeout = (int)TimeSpan.FromSeconds(10).TotalMilliseconds,
                ThrowOnDeserializationError = false
            };

            RestClient = new RestClient(options)
            {
                Authenticator = new ConfigTokenAuthenticator(MtsConfig)
            };
            RestClient.UseNewtonsoftJson();
        }

        public IMtsConfig MtsConfig { get; }

        public RestClient RestClient { get; }

        public IAppCache AppCache { get; }

        private static ILogger Logger => Log.Logger;

        public RestResponse<PremiumStatusResponse> GetPremiumStatus(Guid linkId)
        {
            var request = new RestRequest(PremiumStatusPath).AddUrlSegment("linkId", linkId.ToString());
            return RestClient.Execute<PremiumStatusResponse>(request, Logger);
        }

        public RestResponse SetHistoryItem(Guid premiumCardId, string locationId, Guid orderId, DateTime closeTime, Preference[] preferences)
        {
            var request = new RestRequest(HistoryPath, Method.Post).AddJsonBody(new HistoryItem
            {
                PremiumCardId = premiumCardId,
                LocationId = locationId,
                OrderId = orderId,
                CloseTime = closeTime,
                Preferences = preferences
            });
            return RestClient.Execute(request, Logger);
        }

        public RestResponse<LocationData> GetLocationData(string locationId)
        {
            var request = new RestRequest(LocationPath).AddUrlSegment("locationId", locationId ?? string.Empty);
            return RestClient.Execute<LocationData>(request, Logger);
        }

        /// <summary>Bearer token read from the config on every request, so a token that the configurator sets applies at once.</summary>
        private sealed class ConfigTokenAuthenticator : IAuthenticator
        {
            private readonly IMtsConfig _mtsConfig;

            public ConfigTokenAuthenticator(IMtsConfig mtsConfig) => _mtsConfig = mtsConfig;

            public ValueTask Authenticate(RestClient client, RestRequest request) =>
                new JwtAuthenticator(_mtsConfig.AuthorizationToken ?? string.Empty).Authenticate(client, request);
        }
    }
}
