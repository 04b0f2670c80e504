/*
 * Calls the payment service's operation endpoints through one RestClient, which the constructor
 * builds from Settings. Create, Cancel, Return and CheckPayment each build a request and run it
 * through the logging Execute extension; Return uses the retrying SafeExecute instead. Each hands
 * back the deserialized Data. Authenticator adds the credential headers to every request, while
 * the body or query carries the POS key from Settings or the caller's sale token. Each method
 * catches exceptions and returns an error response with Code Error. A failed HTTP call comes back
 * from Execute as a response rather than an exception, so these methods can return null.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.WebSockets;
using System.Reactive.Linq;
using System.Threading;
using Clients.ZendeNix.Base;
using Clients.ZendeNix.Extensions;
using Clients.ZendeNix.Models;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;
using Websocket.Client;

namespace Clients.ZendeNix.Payment
{
    public partial class PaymentClient : IPaymentClient
    {
        private const string PaymentCreatePath = "api/s1/operation/create";

        private const string PaymentCancelPath = "api/s1/operation/cancel";

        private const string PaymentReturnPath = "api/s1/operation/return";

        private const string PaymentCheckStatusPath = "/operation/result";

        /// <summary>
        /// The catch blocks below call Logger.Error without ?., so it must be non-null when an
        /// exception occurs.
        /// </summary>
        public ILogger Logger { get; set; }

        /// <summary>
        /// Replacing this drops the timeout, redirect, authenticator and serializer setup done in
        /// the constructor unless the new client repeats it.
        /// </summary>
        public RestClient RestClient { get; set; }

        public Settings Settings { get; }

        /// <summary>
        /// settings must be non-null, since the options read Settings.Server immediately.
        /// </summary>
        public PaymentClient(ILogger logger, Settings settings)
        {
            Logger = logger;
            Settings = settings;

            // A process-wide static setting, so constructing this client (or PosClient) changes it
            // for the whole process, not just this RestClient.
            ServicePointManager.UseNagleAlgorithm = false;

            // Each request below also sets its own Timeout: 5 s for Create, 10 s for CheckPayment,
            // 30 s for Cancel and Return.
            var options = new RestClientOptions
            {
                // устанавливаем базовый URL API
                BaseUrl = Settings.Server,
                // таймаут запроса в миллисекундах
                MaxTimeout = (int)(TimeSpan.FromSeconds(10)).TotalMilliseconds,
                // включаем обработку переходов
                FollowRedirects = true,
                // устанавливаем максимальное количество переходов
                MaxRedirects = 2,
                // не выводим исключения при ошибках десериализации
                ThrowOnDeserializationError = false,
                // устанавливаем поддержку 'Expect: 100-Continue'
                Expect100Continue = true
            };

            // Authenticator copies ApiKey and UserToken here, so changing Settings later does not
            // change the headers sent.
            RestClient = new RestClient(options)
            {
                // устанавливаем аутентификацию
                Authenticator = new Authenticator(Settings.ApiKey, Settings.UserToken)
            };

            // устанавливаем сериализатор/десериализатор
            RestClient.UseNewtonsoftJson();
        }

        /// <inheritdoc/>
        public CreateResponse Create(decimal cost, List<OrderItem> items)
        {
            try
            {
                // The shortest timeout of the operations, 5 s.
                var request = new RestRequest
                {
                    // устанавливаем относительный URL запроса
                    Resource = PaymentCreatePath,
                    // устанавливаем метод запроса
                    Method = Method.Post,
                    // таймаут запроса в миллисекундах
                    Timeout = (int)(TimeSpan.FromSeconds(5)).TotalMilliseconds
                }
                // устанавливаем тело запроса
                .AddJsonBody(new
                {
                    // сумма к оплате
                    cost,

                    // время жизни операции (в секундах)
                    expire_in = Settings.PayLifetimeInSecond,

                    // записи в фискальном чеке
                    items,

                    // уникальный ключ кассы (POS)
                    pos_key = Settings.PosKey
                });

                // Execute reports transport failures as a response rather than throwing, and
                // ThrowOnDeserializationError is false, so Data is null when the call failed or
                // the body could not be read.
                var result = RestClient.Execute<CreateResponse>(request, Logger);

                return result.Data;
            }
            catch (Exception ex)
            {
                // Reached for exceptions such as a null RestClient or a failing request build;
                // Error carries the message and CodeError stays None because no service code
                // exists.
                Logger.Error(ex, "При создании оерации оплаты произошел сбой: {ExMessage}", ex.Message);

                return new CreateResponse
                {
                    Code = Enums.ResponseCode.Error,
                    CodeError = Enums.ResponseCodeError.None,
                    Error = ex.Message,
                };
            }
        }

        /// <inheritdoc/>
        public CancelResponse Cancel()
        {
            try
            {
                // The body carries only the POS key, with no sale token.
                var request = new RestRequest
                {
                    // устанавливаем относительный URL запроса
                    Resource = PaymentCancelPath,
                    // устанавливаем метод запроса
                    Method = Method.Post,
                    // таймаут запроса в миллисекундах
                    Timeout = (int)(TimeSpan.FromSeconds(30)).TotalMilliseconds
                }
                // устанавливаем тело запроса
                .AddJsonBody(new
                {
                    // уникальный ключ кассы (POS)
                    pos_key = Settings.PosKey
                });

                // Same result handling as Create: Data is null on a failed or unreadable call.
                var result = RestClient.Execute<CancelResponse>(request, Logger);

                return result.Data;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "при отмене последней операции произошел сбой: {ExMessage}", ex.Message);

                return new CancelResponse
                {
                    Code = Enums.ResponseCode.Error,
                    CodeError = Enums.ResponseCodeError.None,
                    Error = ex.Message,
                };
            }
        }

        /// <inheritdoc/>
        public ReturnResponse Return(string saleToken)
        {
            try
            {
                var request = new RestRequest
                {
                    // устанавливаем относительный URL запроса
                    Resource = PaymentReturnPath,
                    // устанавливаем метод запроса
                    Method = Method.Post,
                    // таймаут запроса в миллисекундах
                    Timeout = (int)(TimeSpan.FromSeconds(30)).TotalMilliseconds
                }
                // устанавливаем тело запроса
                .AddJsonBody(new
                {
                    // уникальный id операции
                    sale_token = saleToken
                });

                // Up to 25 retries 25 s apart: a status-0 or exception response can block here for
                // 625 s of waiting plus up to 26 requests of 30 s each, about 1405 s, before the
                // last response is returned.
                var result = RestClient.SafeExecute<ReturnResponse>(request, Logger, 25, 25);

                return result.Data;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "При возврате средств за оплаченную операцию произошел сбой: {ExMessage}", ex.Message);

                return new ReturnResponse
                {
                    Code = Enums.ResponseCode.Error,
                    CodeError = Enums.ResponseCodeError.None,
                    Error = ex.Message,
                };
            }
        }

        /// <inheritdoc/>
        public CheckPaymentResponse CheckPayment(string saleToken)
        {
            try
            {
                // GET with the sale token as a query-string parameter rather than a body.
                var request = new RestRequest
                {
                    // устанавливаем относительный URL запроса
                    Resource = PaymentCheckStatusPath,
                    // устанавливаем метод запроса
                    Method = Method.Get,
                    // таймаут запроса в миллисекундах
                    Timeout = (int)(TimeSpan.FromSeconds(10)).TotalMilliseconds
                }
                // устанавливаем параметры запроса
                .AddQueryParameter("sale_token", saleToken);

                var result = RestClient.Execute<CheckPaymentResponse>(request, Logger);

                return result.Data;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "При проверки статуса платежа произошел сбой: {ExMessage}", ex.Message);

                // Result = null marks the payment outcome as unknown rather than false.
                return new CheckPaymentResponse
                {
                    Code = Enums.ResponseCode.Error,
                    CodeError = Enums.ResponseCodeError.None,
                    Error = ex.Message,
                    Result = null
                };
            }
        }
    }
}
