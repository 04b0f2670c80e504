/*
 * Wraps RestSharp calls with timing and structured logging, a fixed-delay retry policy and a
 * short-lived cache. Execute is the base step: it times one call, turns exceptions into error
 * responses and always logs the outcome through ExecuteToLog. SafeExecute repeats Execute under a
 * Polly policy, and CachedExecute keeps successful typed responses in an IAppCache for 30 seconds,
 * so each layer builds on the one before it.
 */
using Clients.SailPlay.Base;
using Clients.SailPlay.Enums;
using LazyCache;
using Polly;
using RestSharp;
using Serilog;
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Clients.SailPlay.Extensions
{
    public static class RestClientExtensions
    {
        /// <summary>
        /// Logs one finished call: an error when there is no response, a timeout or a failure, and
        /// Information when it succeeded. It never throws.
        /// </summary>
        private static void ExecuteToLog(RestClient client, RestRequest request, RestResponse response, ILogger logger, Stopwatch stopwatch)
        {
            try
            {
                var requestBody = new
                {
                    Resource = request.Resource,
                    GetParameters = request.Parameters?.Where(i => i.Type == ParameterType.GetOrPost)
                    .ToDictionary(item => item.Name, item => item.Value),
                    PostParameters = request.Parameters?.Where(i => i.Type == ParameterType.HttpHeader)
                    .ToDictionary(item => item.Name, item => item.Value),
                };

                var responseBody = new
                {
                    Duration = stopwatch.Elapsed,
                    response?.StatusCode,
                    response?.Content,
                    response?.ErrorMessage,
                    response?.ResponseUri
                };

                if (response == null)
                {
                    logger?.Error("{Method} {AbsolutePath} failed.", request.Method, client.BuildUri(request).AbsolutePath);
                }
                else if (response.ErrorException != null || !response.IsSuccessful)
                {
                    // The check is on the exact type, so a subclass of TaskCanceledException goes
                    // to the general failure branch, which has full details.
                    if (response.ErrorException?.GetType() == typeof(TaskCanceledException))
                    {
                        logger?.Error("{Method} {AbsolutePath} failed: Response timed out.", request.Method, client.BuildUri(request).AbsolutePath);
                    }
                    else
                    {
                        logger?.Error(response.ErrorException, "{Method} {AbsolutePath} failed.\n{@Request}\n{@Response}",
                request.Method, client.BuildUri(request).AbsolutePath, requestBody, responseBody);
                    }
                }
                else
                {
                    logger?.Information(response.ErrorException, "{Method} {AbsolutePath}\n{@Request}\n{@Response}",
                    request.Method, client.BuildUri(request).AbsolutePath, requestBody, responseBody);
                }
            }
            catch (Exception exp) 
            {
                // Logging errors are swallowed here so that a call which has already finished
                // never becomes an exception.
                logger?.Error(exp, exp.Message);
            }
        }

        /// <summary>
        /// Throws only for a null client or request. Every other exception comes back as a response
        /// with ErrorException set, and the call is logged with its elapsed time in all cases.
        /// </summary>
        public static RestResponse<T> Execute<T>(this RestClient client, RestRequest request, ILogger logger)
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            RestResponse<T> response = null;
            var stopwatch = Stopwatch.StartNew();
            try
            {
                // The assignment inside the return lets the finally block log the same response
                // that is returned.
                return response = client.Execute<T>(request);
            }
            catch (Exception exp)
            {
                return response = new RestResponse<T> { ErrorException = exp, ErrorMessage = exp.Message };
            }
            finally
            {
                stopwatch.Stop();
                ExecuteToLog(client, request, response, logger, stopwatch);
            }
        }

        /// <summary>
        /// Untyped twin of Execute&lt;T&gt;, with the same null checks, conversion of exceptions
        /// and logging.
        /// </summary>
        public static RestResponse Execute(this RestClient client, RestRequest request, ILogger logger)
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            RestResponse response = null;
            var stopwatch = Stopwatch.StartNew();
            try
            {
                return response = client.Execute(request);
            }
            catch (Exception exp)
            {
                return response = new RestResponse { ErrorException = exp, ErrorMessage = exp.Message };
            }
            finally
            {
                stopwatch.Stop();
                ExecuteToLog(client, request, response, logger, stopwatch);
            }
        }

        /// <summary>
        /// Retries when the status is 0, which means no HTTP status was received, or when
        /// ErrorException is set. There are retryCount retries with a fixed wait, and the last
        /// result is returned even if it still failed. With the defaults of 5 and 1 that is up to 6
        /// attempts and 5 seconds of waiting. A response with a real status and no exception is
        /// returned at once.
        /// </summary>
        public static RestResponse<T> SafeExecute<T>(this RestClient client, RestRequest request, ILogger logger, int retryCount = 5, int sleepSeconds = 1) where T : BaseSailPlayResponceContent
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            var policyResult = Policy
            .HandleResult<RestResponse<T>>(item => item.StatusCode == 0)
            .OrResult(item => item.ErrorException != null)
            .WaitAndRetry(retryCount, item => TimeSpan.FromSeconds(sleepSeconds), (restResponse, timeSpan, retryNumber, context) =>
            {
                logger?.Information("Request failed. HttpStatusCode={StatusCode}. Waiting {TimeSpan} before retrying. Attempt number {RetryNumber}. Uri={ResponseUri}; RequestResponse={Content}",
                    restResponse.Result.StatusCode, timeSpan, retryNumber, restResponse.Result.ResponseUri, restResponse.Result.Content);
            });

            // Each attempt goes through the logging Execute, so every try is logged on its own,
            // next to the retry message.
            return policyResult.Execute(() => client.Execute<T>(request, logger));
        }

        /// <summary>
        /// Untyped twin of SafeExecute&lt;T&gt;, with the same retry conditions and timing.
        /// </summary>
        public static RestResponse SafeExecute(this RestClient client, RestRequest request, ILogger logger, int retryCount = 5, int sleepSeconds = 1)
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            var policyResult = Policy
            .HandleResult<RestResponse>(item => item.StatusCode == 0)
            .OrResult(item => item.ErrorException != null)
            .WaitAndRetry(retryCount, item => TimeSpan.FromSeconds(sleepSeconds), (restResponse, timeSpan, retryNumber, context) =>
            {
                logger?.Information("Request failed. HttpStatusCode={StatusCode}. Waiting {TimeSpan} before retrying. Attempt number {RetryNumber}. Uri={ResponseUri}; RequestResponse={Content}",
                    restResponse.Result.StatusCode, timeSpan, retryNumber, restResponse.Result.ResponseUri, restResponse.Result.Content);
            });

            return policyResult.Execute(() => client.Execute(request, logger));
        }

        /// <summary>
        /// A cached response is reused only when its deserialized Status is Ok; a null Data counts
        /// as not Ok. A fresh call goes through logging Execute when a logger is given, and through
        /// RestSharp's own Execute&lt;T&gt; when it is not. For example, resource
        /// "api/v2/promocodes/info" with number=ABC gives the key
        /// "api/v2/promocodes/info-number=ABC", and the same parameters added in a different order
        /// give a different key.
        /// </summary>
        public static RestResponse<T> CachedExecute<T>(this RestClient client, RestRequest request, ILogger logger, IAppCache appCache)  where T : BaseSailPlayResponceContent
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            // Key is the resource plus each parameter's name and value, in order.
            var cacheKey = $"{request.Resource}-{string.Join("&", request.Parameters?.Select(item => $"{item.Name}={item.Value}") ?? Enumerable.Empty<string>())}";

            if (appCache.Get<RestResponse<T>>(cacheKey) is RestResponse<T> restResponse && restResponse.Data?.Status == ResponceStatus.Ok)
            {
                logger?.Information("Resource: {Resource} responce get from cache.", request.Resource);
                return restResponse;
            }

            // A cached entry whose status is not Ok is dropped, so the GetOrAdd below asks again.
            appCache.Remove(cacheKey);

            // Cache for 30 seconds
            return appCache.GetOrAdd(cacheKey, () => logger == null ? client.Execute<T>(request) : client.Execute<T>(request, logger), DateTimeOffset.Now.AddSeconds(30));
        }
    }
}
