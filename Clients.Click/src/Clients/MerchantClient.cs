using System;
using System.Globalization;
using System.Net;
using Clients.Click.Extensions;
using Clients.Click.Interfaces;
using Clients.Click.Models;
using LazyCache;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;

namespace Clients.Click.Clients
{
    /// <summary>
    /// Client of the Click merchant service. Paths are relative to IClickConfig.Server; every
    /// request carries HTTP basic authorization with the merchant user id and the secret key.
    /// Failures never throw: they are logged and give false or null.
    /// </summary>
    public class MerchantClient : IMerchantClient
    {
        private const string InvoiceCreatePath = "invoice/create";
        private const string PaymentStatusPath = "payment/status";
        private const string PaymentReversalPath = "payment/reversal";
        private const string PaymentFiscalizationPath = "payment/fiscalization";
        private const string PayPath = "pay";

        public MerchantClient(IClickConfig clickConfig, ILogger logger, IAppCache appCache = null)
        {
            ClickConfig = clickConfig;
            Logger = logger;
            AppCache = appCache ?? new CachingService();
            // This is a static, process-wide setting. It changes ServicePoint objects created
            // afterwards for every connection, not only this client's.
            ServicePointManager.UseNagleAlgorithm = false;

            // 10 seconds is 10000 ms per attempt. With SafeExecute's five retries one second
            // apart, a Post can take up to 6 × 10 + 5 = 65 seconds. A bad body leaves Data null
            // rather than throwing, and the checks below read that as failure.
            var options = new RestClientOptions
            {
                BaseUrl = new Uri(ClickConfig.Server),
                MaxTimeout = (int)TimeSpan.FromSeconds(10).TotalMilliseconds,
                ThrowOnDeserializationError = false
            };

            // A null SecretKey is sent as an empty password, and the merchant user id is the user
            // name.
            RestClient = new RestClient(options)
            {
                Authenticator = new HttpBasicAuthenticator(ClickConfig.MerchantUserId.ToString(), ClickConfig.SecretKey ?? string.Empty)
            };
            // Newtonsoft is needed so the JsonProperty names on the models are used for both
            // bodies and answers.
            RestClient.UseNewtonsoftJson();
        }

        public IClickConfig ClickConfig { get; }

        public RestClient RestClient { get; }

        public IAppCache AppCache { get; }

        public ILogger Logger { get; }

        public bool CreateInvoice(string phone, decimal amount, string merchantTransId)
        {
            return Post(InvoiceCreatePath, new
            {
                service_id = ClickConfig.ServiceId,
                amount,
                phone_number = phone,
                merchant_trans_id = merchantTransId
            });
        }

        /// <summary>
        /// Built locally: the service's pay page with the service, merchant, amount and the
        /// merchant transaction id as transaction_param.
        /// </summary>
        public string GetPayLink(decimal amount, string transactionParam)
        {
            // The amount always has two decimals and a dot, whatever the culture: 1234.5 becomes
            // 1234.50.
            var request = new RestRequest(PayPath)
                .AddQueryParameter("service_id", ClickConfig.ServiceId.ToString())
                .AddQueryParameter("merchant_id", ClickConfig.MerchantId.ToString())
                .AddQueryParameter("amount", amount.ToString("0.00", CultureInfo.InvariantCulture))
                .AddQueryParameter("transaction_param", transactionParam);

            // Nothing is sent; the URI is only built.
            return RestClient.BuildUri(request).ToString();
        }

        public PaymentStatusResponse GetPaymentStatus(string merchantTransId)
        {
            try
            {
                var request = new RestRequest(PaymentStatusPath)
                    .AddQueryParameter("service_id", ClickConfig.ServiceId.ToString())
                    .AddQueryParameter("merchant_trans_id", merchantTransId);

                // One attempt through Execute, without the retries that Post uses.
                var response = RestClient.Execute<PaymentStatusResponse>(request, Logger);

                return response.IsSuccessful && response.Data?.ErrorCode == 0 ? response.Data : null;
            }
            catch (Exception e)
            {
                Logger?.Error(e, e.Message);
                return null;
            }
        }

        public bool PaymentReversal(string paymentId)
        {
            return Post(PaymentReversalPath, new { service_id = ClickConfig.ServiceId, payment_id = paymentId });
        }

        public bool PaymentFiscalization(FiscalRequest request)
        {
            // The caller's FiscalRequest is changed: its ServiceId is overwritten with the
            // configured one.
            request.ServiceId = ClickConfig.ServiceId;
            return Post(PaymentFiscalizationPath, request);
        }

        /// <summary>
        /// True only for a 2xx answer with error code 0.
        /// </summary>
        private bool Post(string path, object body)
        {
            try
            {
                var request = new RestRequest(path, Method.Post).AddJsonBody(body);
                // Up to five retries when there is no answer, and each retried POST is sent again
                // in full.
                var response = RestClient.SafeExecute<ClickResponse>(request, Logger);

                return response.IsSuccessful && response.Data?.ErrorCode == 0;
            }
            catch (Exception e)
            {
                Logger?.Error(e, e.Message);
                return false;
            }
        }
    }
}
