/*
 * Lists and creates POS entries on the payment service through its own RestClient, set up in the
 * constructor like PaymentClient's: base URL from Settings, 10 s timeout, redirects, Authenticator
 * headers and Newtonsoft JSON. Each method runs its request through the logging Execute extension.
 * A non-success response is turned into an exception that carries the response body. That
 * exception, like any other, is caught and logged, and the method returns an empty list or null
 * rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Clients.ZendeNix.Base;
using Clients.ZendeNix.Extensions;
using Clients.ZendeNix.Models;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;

namespace Clients.ZendeNix.Pos
{
    public class PosClient : IPosClient
    {
        /// <summary>
        /// Built once in the constructor and not replaceable, unlike PaymentClient.RestClient.
        /// </summary>
        private readonly RestClient _client;
        /// <summary>
        /// May be null: calls here use ?., and ExecuteToLog catches its own failures.
        /// </summary>
        private readonly ILogger _logger;

        private const string PosListPath = "api/s1/accounts";
        private const string PosCreatePath = "api/s1/account/create";

        public PosClient(ILogger logger, Settings settings)
        {
            _logger = logger;

            // Process-wide static setting, also set by PaymentClient's constructor.
            ServicePointManager.UseNagleAlgorithm = false;

            RestClientOptions options = new RestClientOptions
            {
                // устанавливаем базовый URL API
                BaseUrl = settings.Server,
                // таймаут запроса в миллисекундах
                MaxTimeout = (int) (TimeSpan.FromSeconds(10)).TotalMilliseconds,
                // включаем обработку переходов
                FollowRedirects = true,
                // устанавливаем максимальное количество переходов
                MaxRedirects = 2,
                // не выводим исключения при ошибках десериализации
                ThrowOnDeserializationError = false,
                // устанавливаем поддержку 'Expect: 100-Continue'
                Expect100Continue = true
            };

            _client = new RestClient(options)
            {
                // устанавливаем аутентификацию
                Authenticator = new Authenticator(settings.ApiKey, settings.UserToken)
            };

            // устанавливаем сериализатор/десериализатор
            _client.UseNewtonsoftJson();
        }

        /// <inheritdoc/>
        public List<PosResponse> GetPosList()
        {
            try
            {
                var request = new RestRequest
                {
                    // устанавливаем относительный URL запроса
                    Resource = PosListPath,
                    // устанавливаем метод запроса
                    Method = Method.Get,
                    // таймаут запроса в миллисекундах
                    Timeout = (int)(TimeSpan.FromSeconds(10)).TotalMilliseconds
                };

                // выполняем запрос и обрабатываем его результат
                var result = _client.Execute<List<PosResponse>>(request, _logger);

                // IsSuccessful is false both for transport failures and for non-success statuses;
                // the thrown exception is caught just below, so the caller gets an empty list.
                if (!result.IsSuccessful)
                    throw new Exception(result.Content);

                return result.Data;
            }
            catch (Exception ex)
            {
                _logger?.Error(ex, "При запросе списка касс произошел сбой: {ExMessage}", ex.Message);

                // An empty list stands for both "no POS entries" and "request failed"; only the
                // log tells them apart.
                return new List<PosResponse>();
            }
        }

        /// <inheritdoc/>
        public PosResponse CreatePos(string posName)
        {
            try
            {
                // POST whose body holds only the name, with a 10 s timeout.
                var request = new RestRequest
                {
                    // устанавливаем относительный URL запроса
                    Resource = PosCreatePath,
                    // устанавливаем метод запроса
                    Method = Method.Post,
                    // таймаут запроса в миллисекундах
                    Timeout = (int)(TimeSpan.FromSeconds(10)).TotalMilliseconds
                }
                // устанавливаем тело запроса
                .AddJsonBody(new
                {
                    // имя кассы
                    name = posName
                });

                // выполняем запрос и обрабатываем его результат
                var result = _client.Execute<PosResponse>(request, _logger);

                // Same handling as GetPosList: a failed call turns into an exception carrying the
                // response body, caught below.
                if (!result.IsSuccessful)
                    throw new Exception(result.Content);

                return result.Data;
            }
            catch (Exception ex)
            {
                _logger?.Error(ex, "При запросе создания кассы произошел сбой: {ExMessage}", ex.Message);

                // Null signals failure; the reason appears only in the log.
                return null;
            }
        }
    }
}
