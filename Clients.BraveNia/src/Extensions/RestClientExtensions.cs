/*
 * Wraps RestClient.Execute so every request is timed and logged through Serilog, and exceptions
 * from the call come back as a response instead of propagating. Both Execute overloads follow the
 * same path: check arguments, start a stopwatch, run the call, and in finally stop the timer and
 * hand request, response and elapsed time to ExecuteToLog, which picks a log level from the
 * outcome and never throws.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using RestSharp;
using Serilog;

namespace Clients.BraveNia.Extensions
{
    public static class RestClientExtensions
    {
        /// <summary>
        /// Отправка лога в запрос
        /// </summary>
        /// <param name="client"></param>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="logger"></param>
        /// <param name="stopwatch"></param>
        private static void ExecuteToLog(RestClient client, RestRequest request, RestResponse response, ILogger logger, Stopwatch stopwatch)
        {
            // Everything inside is caught and logged, so a logging failure, such as duplicate
            // parameter names breaking ToDictionary, never replaces the response the caller gets.
            try
            {
                var requestData = new
                {
                    Resource = request.Resource,
                    Query = request.Parameters?.Where(i => i.Type == ParameterType.GetOrPost).ToDictionary(item => item.Name, item => item.Value),
                    Body = request.Parameters?.Where(i => i.Type == ParameterType.HttpHeader && i.Name != "Authorization").ToDictionary(item => item.Name, item => item.Value)
                };
                var responseData = new
                {
                    ElapsedTime = stopwatch.Elapsed,
                    StatusCode = response?.StatusCode,
                    Content = response?.Content,
                    ErrorMessage = response?.ErrorMessage,
                    ResponseUri = response?.ResponseUri
                };

                // A null response gets a short error with only method and path, since there is no
                // status or body to show.
                if (response == null)
                {
                    logger?.Error("{Method} {AbsolutePath} failed.", request.Method, client.BuildUri(request).AbsolutePath);
                }
                else if (response.ErrorException != null || !response.IsSuccessful)
                {
                    // Only an exact TaskCanceledException is logged as a timeout, without request
                    // and response data; subclasses fall through to the full error log.
                    if (response.ErrorException?.GetType() == typeof(TaskCanceledException))
                    {
                        logger.Error(
                            "{Method} {AbsolutePath} failed: Response timed out.",
                            request.Method,
                            client.BuildUri(request).AbsolutePath
                        );
                    }
                    else
                    {
                        logger.Error(
                            response.ErrorException,
                            "{Method} {AbsolutePath} failed.\n{@Request}\n{@Response}",
                            request.Method,
                            client.BuildUri(request).AbsolutePath,
                            requestData,
                            responseData
                        );
                    }
                }
                else
                {
                    // Successful calls are logged at Information with the same request and
                    // response objects, destructured by the @ operator.
                    logger?.Information(response.ErrorException,
                        "{Method} {AbsolutePath}\n{@Request}\n{@Response}",
                        request.Method, client.BuildUri(request).AbsolutePath, requestData, responseData);
                }
            }
            catch (Exception exception)
            {
                logger?.Error(exception, exception.Message);
            }
        }

        /// <summary>
        /// Execute request with logging to file
        /// Логгирование запроса в файл
        /// </summary>
        /// <param name="client"></param>
        /// <param name="request"></param>
        /// <param name="logger"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public static RestResponse<T> Execute<T>(this RestClient client, RestRequest request, ILogger logger)
        {
            // Null arguments throw before the timer starts, so they are neither logged nor
            // wrapped.
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            RestResponse<T> resultResponse = null;
            var timer = Stopwatch.StartNew();
            try
            {
                // Assigning inside the return matters: finally runs after this value is computed
                // and reads resultResponse, so without the assignment ExecuteToLog would see null.
                return resultResponse = client.Execute<T>(request);
            }
            catch (Exception exception)
            {
                // An exception from the call becomes a response with only ErrorException and
                // ErrorMessage set, which sends ExecuteToLog into its error branch.
                resultResponse = new RestResponse<T>()
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message
                };
                return resultResponse;
            }
            finally
            {
                timer.Stop();
                // Elapsed covers only the call itself, since the timer is stopped before the log
                // is built.
                ExecuteToLog(client, request, resultResponse, logger, timer);
            }
        }

        /// <summary>
        /// Execute request with logging to file
        /// Логгирование запроса в файл
        /// </summary>
        /// <param name="client"></param>
        /// <param name="request"></param>
        /// <param name="logger"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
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

            RestResponse resultResponse = null;
            var timer = Stopwatch.StartNew();
            try
            {
                // Same flow as the generic overload, for callers that need the raw response
                // without deserialization.
                return resultResponse = client.Execute(request);
            }
            catch (Exception exception)
            {
                resultResponse = new RestResponse()
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message
                };
                return resultResponse;
            }
            finally
            {
                timer.Stop();
                ExecuteToLog(client, request, resultResponse, logger, timer);
            }
        }
        
    }
}
