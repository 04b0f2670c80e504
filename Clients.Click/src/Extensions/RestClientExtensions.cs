using System;
using System.Diagnostics;
using Polly;
using RestSharp;
using Serilog;

namespace Clients.Click.Extensions
{
    /// <summary>
    /// Execute and SafeExecute wrap RestSharp calls with timing and logging and turn thrown
    /// exceptions into error responses (the same pattern as the other client libraries).
    /// </summary>
    public static class RestClientExtensions
    {
        private static void ExecuteToLog(RestClient client, RestRequest request, RestResponse response, ILogger logger, Stopwatch stopwatch)
        {
            try
            {
                // The body is not logged: the secret key travels in the authorization header only,
                // but the request may carry the guest's phone.
                if (response == null || response.ErrorException != null || !response.IsSuccessful)
                {
                    logger?.Error(response?.ErrorException, "{Time} {Method} {AbsolutePath} failed. {StatusCode} {Content}",
                        stopwatch.Elapsed, request.Method, client.BuildUri(request).AbsolutePath, response?.StatusCode, response?.Content);
                }
                else
                {
                    logger?.Information("{Time} {Method} {AbsolutePath} {StatusCode} {Content}",
                        stopwatch.Elapsed, request.Method, client.BuildUri(request).AbsolutePath, response.StatusCode, response.Content);
                }
            }
            catch (Exception ex)
            {
                logger?.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Выполняет запрос; исключения возвращаются как ответ со StatusCode 0
        /// </summary>
        public static RestResponse<T> Execute<T>(this RestClient client, RestRequest request, ILogger logger)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));
            if (request == null) throw new ArgumentNullException(nameof(request));

            RestResponse<T> responseData = null;
            var stopwatch = Stopwatch.StartNew();

            try
            {
                return responseData = client.Execute<T>(request);
            }
            catch (Exception ex)
            {
                return responseData = new RestResponse<T> { ErrorException = ex, ErrorMessage = ex.Message };
            }
            finally
            {
                stopwatch.Stop();
                ExecuteToLog(client, request, responseData, logger, stopwatch);
            }
        }

        /// <summary>
        /// Выполняет запрос с повторными попытками, пока нет ответа от сервиса
        /// </summary>
        public static RestResponse<T> SafeExecute<T>(this RestClient client, RestRequest request, ILogger logger, int retryCount = 5, int sleepSeconds = 1)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));

            // Only status 0 or a transport error triggers a retry; 4xx and 5xx replies are
            // returned as they are.
            var policy = Policy.HandleResult<RestResponse<T>>(item => item.StatusCode == 0)
                .OrResult(item => item.ErrorException != null)
                .WaitAndRetry(
                    retryCount,
                    item => TimeSpan.FromSeconds(sleepSeconds),
                    (restResponse, timeSpan, retryNumber, context) =>
                        logger?.Information("Request failed. HttpStatusCode={StatusCode}. Waiting {TimeSpan} before retrying. Attempt number {RetryNumber}. Uri={ResponseUri}",
                            restResponse.Result.StatusCode, timeSpan, retryNumber, restResponse.Result.ResponseUri));

            return policy.Execute(() => client.Execute<T>(request, logger));
        }
    }
}
