/*
 * Sends receipt operations to the PayMe API. Each method builds a POST to the "api" resource with
 * a JSON body from BodyBuilder that names a ReceiptsMethod and carries its params, then runs it
 * through the RestClient from BaseClient. Create, send and cancel go through SafeExecute, while
 * check and get use Execute. An exception raised inside a method is logged and returned as a
 * response instead of being thrown.
 */
using System;
using Clients.PayMe.Base;
using Clients.PayMe.Enums;
using Clients.PayMe.Extensions;
using Clients.PayMe.Interfaces;
using Clients.PayMe.Models;
using LazyCache;
using RestSharp;
using Serilog;

namespace Clients.PayMe.Clients
{
    public class ReceiptClient : BaseClient, IReceiptClient
    {
        /// <summary>
        /// Every operation shares this one path, so the method named in the body chooses the
        /// operation, not the URL.
        /// </summary>
        private const string UriPathApi = "api";

        public ReceiptClient(IPayMeConfig payMeConfig, ILogger logger, IAppCache appCache = null) : base(payMeConfig,
            logger, appCache)
        {
        }

        public RestResponse<PayMeResponce> CreateReceipt(string orderId, decimal amount, ReceiptDetail detail)
        {
            try
            {
                // Each call builds a new request, because the body and the authenticator's header
                // are added to that request object.
                var request = new RestRequest
                {
                    Resource = UriPathApi,
                    Method = Method.Post
                };

                // The amount is sent in hundredths: 12.345 becomes 1234.5, and the int cast
                // truncates it to 1234. A value outside int range throws OverflowException, which
                // the catch returns as an error response. The order id fills all three account
                // ids.
                var body = new BodyBuilder().SetMethod(ReceiptsMethod.Create).SetParams(new BodyParams
                {
                    Amount = (int) (amount * 100),
                    Detail = detail,
                    Account = new Account {OrderId = orderId, LoanId = orderId, PaymentId = orderId}
                }).GetBody();
                // The body is serialized by the Newtonsoft serializer that BaseClient set on the
                // client.
                request.AddJsonBody(body);
                return RestClient.SafeExecute<PayMeResponce>(request, Logger);
            }
            catch (Exception e)
            {
                Logger.Error(e, e.Message);
                // StatusCode 0 matches no HTTP status, so callers can tell a local failure from a
                // server reply, and the exception and its message travel in the response.
                return new RestResponse<PayMeResponce> {StatusCode = 0, ErrorException = e, ErrorMessage = e.Message};
            }
        }

        public RestResponse<PayMeResponce> SendSmsInvoice(string receiptId, string phone)
        {
            try
            {
                var request = new RestRequest
                {
                    Resource = UriPathApi,
                    Method = Method.Post
                };

                var body = new BodyBuilder().SetMethod(ReceiptsMethod.Send).SetParams(new BodyParams
                {
                    Id = receiptId,
                    Phone = phone
                }).GetBody();
                request.AddJsonBody(body);
                return RestClient.SafeExecute<PayMeResponce>(request, Logger);
            }
            catch (Exception e)
            {
                Logger.Error(e, e.Message);
                return new RestResponse<PayMeResponce> {StatusCode = 0, ErrorException = e, ErrorMessage = e.Message};
            }
        }

        public RestResponse<PayMeResponce> CancelReceipt(string receiptId)
        {
            try
            {
                var request = new RestRequest
                {
                    Resource = UriPathApi,
                    Method = Method.Post
                };

                var body = new BodyBuilder().SetMethod(ReceiptsMethod.Cancel)
                    .SetParams(new BodyParams {Id = receiptId}).GetBody();
                request.AddJsonBody(body);
                // Cancel is the only call here that passes retryCount 2; create and send leave
                // SafeExecute's default.
                return RestClient.SafeExecute<PayMeResponce>(request, Logger, retryCount: 2);
            }
            catch (Exception e)
            {
                Logger.Error(e, e.Message);
                return new RestResponse<PayMeResponce> {StatusCode = 0, ErrorException = e, ErrorMessage = e.Message};
            }
        }

        public RestResponse<PayMeResponce> CheckReceipt(string receiptId)
        {
            try
            {
                // A null id is rejected before any request is built, and the catch below turns the
                // exception into a StatusCode 0 response.
                if (receiptId == null) throw new ArgumentNullException(nameof(receiptId));
                var request = new RestRequest
                {
                    Resource = UriPathApi,
                    Method = Method.Post
                };

                var body = new BodyBuilder().SetMethod(ReceiptsMethod.Check)
                    .SetParams(new BodyParams {Id = receiptId}).GetBody();
                request.AddJsonBody(body);
                return RestClient.Execute<PayMeResponce>(request, Logger);
            }
            catch (Exception e)
            {
                Logger.Error(e, e.Message);
                return new RestResponse<PayMeResponce> {StatusCode = 0, ErrorException = e, ErrorMessage = e.Message};
            }
        }

        public RestResponse<PayMeResponce> GetReceipt(string receiptId)
        {
            try
            {
                var request = new RestRequest
                {
                    Resource = UriPathApi,
                    Method = Method.Post
                };

                var body = new BodyBuilder().SetMethod(ReceiptsMethod.Get)
                    .SetParams(new BodyParams {Id = receiptId}).GetBody();
                request.AddJsonBody(body);
                return RestClient.Execute<PayMeResponce>(request, Logger);
            }
            catch (Exception e)
            {
                Logger.Error(e, e.Message);
                return new RestResponse<PayMeResponce> {StatusCode = 0, ErrorException = e, ErrorMessage = e.Message};
            }
        }
    }
}
