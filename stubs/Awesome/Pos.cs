// Stand-in for the POS client of Awesome.Iiko.Pos (not served by any registry here): asks the POS
// service for the bonus payment limit of an order and wallet.
// Wire form: GET http://{Server}:{Port}/pos/payment-limit?orderId=..&walletId=.. with HTTP basic
// auth Login/Password; answer JSON {"MinSum":..,"MaxSum":..}; 404 means no limit.
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Awesome.Iiko.Pos.Models;
using Newtonsoft.Json;

namespace Awesome.Iiko.Pos.Models
{
    /// <summary>The sums that may be paid from a wallet for an order.</summary>
    public class PaymentLimit
    {
        public decimal MinSum { get; set; }
        public decimal MaxSum { get; set; }
    }
}

namespace Awesome.Iiko.Pos
{
    public class IikoPosClient
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly IikoPosAuthenticateData _authData;

        public IikoPosClient(IikoPosAuthenticateData authData)
        {
            _authData = authData;
        }

        /// <summary>The limit of the order for the wallet, or null when the service has none (404).</summary>
        public PaymentLimit GetPaymentLimit(Guid orderId, Guid walletId)
        {
            var server = _authData.Server.Contains("://") ? _authData.Server : "http://" + _authData.Server;
            var baseUri = new UriBuilder(server);
            if (_authData.Port.HasValue)
            {
                baseUri.Port = _authData.Port.Value;
            }
            var uri = new Uri(baseUri.Uri, $"pos/payment-limit?orderId={orderId}&walletId={walletId}");

            var request = new HttpRequestMessage(HttpMethod.Get, uri);
            var credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{_authData.Login}:{_authData.Password}"));
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", credentials);

            using (var response = Http.SendAsync(request).GetAwaiter().GetResult())
            {
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    return null;
                }
                response.EnsureSuccessStatusCode();
                var json = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                return JsonConvert.DeserializeObject<PaymentLimit>(json);
            }
        }
    }
}
