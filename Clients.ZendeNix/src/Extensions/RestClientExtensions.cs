/*
 * Adds timing, logging and optional retries to RestSharp execution. Both Execute overloads start a
 * stopwatch and run the request. Any thrown exception is turned into a response object that
 * carries it. In a finally block each result is passed to ExecuteToLog, whether it succeeded or
 * failed. SafeExecute wraps the generic Execute in a Polly wait-and-retry policy and repeats while
 * a response has status code 0 or an error exception. ExecuteToLog masks the credential headers
 * and catches failures in its own logging.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Polly;
using RestSharp;
using Serilog;

namespace Clients.ZendeNix.Extensions
{
    public static class RestClientExtensions
    {
        /// <summary>
        /// Логирование запроса и ответа
        /// </summary>
        /// <param name="client">Http клиент</param>
        /// <param name="request">Параметр запроса</param>
        /// <param name="response">Ответ сервиса</param>
        /// <param name="logger">Сервис логирования</param>
        /// <param name="stopwatch">Объект для фиксации времени запроса</param>
        private static void ExecuteToLog(RestClient client, RestRequest request, RestResponse response, ILogger logger, Stopwatch stopwatch)
        {
            // The try matters because ExecuteToLog runs in Execute's finally block, and an
            // exception thrown there would replace the response being returned.
            try
            {
                // Request snapshot for structured logging: GetOrPost parameters, headers with
                // api-key and user-token masked (case-insensitive), and the first body value, or
                // null when there is none.
                var logRequest = new
                {
                    Path = request.Resource,
                    Params = request.Parameters?.Where(i => i.Type == ParameterType.GetOrPost)
                        .Select(item => (item.Name, item.Value)),
                    Headers = request.Parameters?.Where(i => i.Type == ParameterType.HttpHeader)
                        .Select(item => (item.Name, Value: string.Equals(item.Name, "api-key", StringComparison.OrdinalIgnoreCase)
                                                           || string.Equals(item.Name, "user-token", StringComparison.OrdinalIgnoreCase)
                            ? "***"
                            : item.Value)),
                    Body = request.Parameters?.Where(i => i.Type == ParameterType.RequestBody)
                        .Select(item => (item.Name, item.Value)).FirstOrDefault().Value
                };

                // Time comes from the stopwatch already stopped by the caller; response may be
                // null, so every other field reads it through ?.
                var logResponse = new
                {
                    Time = stopwatch.Elapsed,
                    response?.StatusCode,
                    Content = response?.Content,
                    ErrorMessage = response?.ErrorMessage,
                    Url = response?.ResponseUri
                };

                // Three outcomes: no response object, a failed response (exception or non-success
                // status), or a success logged at Information level.
                if (response == null)
                {
                    logger?.Error("{@Time} {Method} {AbsolutePath} failed.", stopwatch, request.Method, client.BuildUri(request).AbsolutePath);
                }
                else if (response.ErrorException != null || !response.IsSuccessful)
                {
                    // A TaskCanceledException is logged as a timeout with only method and path;
                    // the check is on the exact type, so derived exception types fall through to
                    // the full entry below.
                    if (response.ErrorException?.GetType() == typeof(TaskCanceledException))
                    {
                        logger.Error("{@Time} {Method} {AbsolutePath} failed: Response timed out.", stopwatch, request.Method, client.BuildUri(request).AbsolutePath);
                    }
                    else
                    {
                        // Other failures get the full request and response snapshots; the
                        // exception is null when only the status code was unsuccessful.
                        logger.Error(response.ErrorException, "{Method} {AbsolutePath} failed.\n{@Request}\n{@Response}",
                        request.Method, client.BuildUri(request).AbsolutePath, logRequest, logResponse);
                    }
                }
                else
                {
                    // On this branch ErrorException is always null, so only the snapshots carry
                    // information.
                    logger?.Information(response.ErrorException, "{Method} {AbsolutePath}\n{@Request}\n{@Response}",
                        request.Method, client.BuildUri(request).AbsolutePath, logRequest, logResponse);
                }
            }
            catch (Exception ex)
            {
                // The exception's own message is used as the message template.
                logger?.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Выполняет запрос и калбэки
        /// </summary>
        /// <typeparam name="T">Тип ответа запроса</typeparam>
        /// <param name="client">Http клиент</param>
        /// <param name="request">Параметр запроса</param>
        /// <param name="logger">Сервис логирования</param>
        /// <returns>Ответ сервиса</returns>
        public static RestResponse<T> Execute<T>(this RestClient client, RestRequest request, ILogger logger)
        {
            // Null arguments throw before timing starts and are not logged; other failures come
            // back as a response instead of an exception.
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            RestResponse<T> responseData = null;

            var stopwatch = Stopwatch.StartNew();

            try
            {
                // Assigning inside the return lets the finally block log the same object that is
                // returned.
                return responseData = client.Execute<T>(request);
            }
            catch (Exception ex)
            {
                // A thrown exception becomes a response with StatusCode 0 and no Data, so callers
                // reading Data get null and SafeExecute's policy treats it as retryable.
                return responseData = new RestResponse<T>
                {
                    ErrorException = ex,
                    ErrorMessage = ex.Message
                };
            }
            finally
            {
                stopwatch.Stop();

                // Runs for both paths, so each attempt, including each SafeExecute retry, produces
                // its own log entry.
                ExecuteToLog(client, request, responseData, logger, stopwatch);
            }
        }

        /// <summary>
        /// Выполняет запрос и калбэки
        /// </summary>
        /// <param name="client">Http клиент</param>
        /// <param name="request">Параметр запроса</param>
        /// <param name="logger">Сервис логирования</param>
        /// <returns>Ответ сервиса</returns>
        public static RestResponse Execute(this RestClient client, RestRequest request, ILogger logger)
        {
            // Same flow as the generic overload for callers that need no deserialized Data.
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            RestResponse responseData = null;

            var stopwatch = Stopwatch.StartNew();

            try
            {
                return responseData = client.Execute(request);
            }
            catch (Exception ex)
            {
                return responseData = new RestResponse
                {
                    ErrorException = ex,
                    ErrorMessage = ex.Message
                };
            }
            finally
            {
                stopwatch.Stop();

                ExecuteToLog(client, request, responseData, logger, stopwatch);
            }
        }

        /// <summary>
        /// Выполняет запрос и калбэки с повторными попытками
        /// </summary>
        /// <typeparam name="T">Тип ответа запроса</typeparam>
        /// <param name="client">Http клиент</param>
        /// <param name="request">Параметр запроса</param>
        /// <param name="logger">Сервис логирования</param>
        /// <param name="retryCount">Количество повторных попыток</param>
        /// <param name="sleepSeconds">Интервал между попытками (в сек.)</param>
        /// <returns>Ответ сервиса</returns>
        public static RestResponse<T> SafeExecute<T>(this RestClient client, RestRequest request, ILogger logger, int retryCount = 5, int sleepSeconds = 1)
        {
            // Only client is checked here; a null request reaches Execute inside the policy, and
            // its ArgumentNullException passes through because the policy handles results, not
            // exceptions.
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            // A result is retried when its status code is 0, which Execute's catch path produces,
            // or when it carries an exception.
            var policy = Policy.HandleResult<RestResponse<T>>(item => item.StatusCode == 0)
                .OrResult(item => item.ErrorException != null)
                .WaitAndRetry(
                    retryCount,
                    item => TimeSpan.FromSeconds(sleepSeconds),
                    (restResponse, timeSpan, retryNumber, context) =>
                        logger?.Information(
                            "Request failed. HttpStatusCode={StatusCode}. Waiting {TimeSpan} before retrying. Attempt number {RetryNumber}. Uri={ResponseUri}; RequestResponse={Content}",
                            restResponse.Result.StatusCode, timeSpan, retryNumber, restResponse.Result.ResponseUri, restResponse.Result.Content));

            // When retries run out, the last handled response is returned, not thrown, so callers
            // must still inspect it.
            return policy.Execute(() => client.Execute<T>(request, logger));
        }
    }
}
