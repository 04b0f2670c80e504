using System;
using System.Diagnostics;
using RestSharp;
using Serilog;

namespace Clients.MtsPremium.Extensions
{
    /// <summary>
    /// Execute wraps RestSharp calls with timing and logging and turns thrown exceptions into
    /// error responses (the same pattern as the other client libraries).
    /// </summary>
    public static class RestClientExtensions
    {
        private static void ExecuteToLog(RestClient client, RestRequest request, RestResponse response, ILogger logger, Stopwatch stopwatch)
        {
            try
            {
                if (response == null || response.ErrorException != null || !response.IsSuccessful)
                {
                    logger?.Error(response?.ErrorException, "{Time} {Method} {AbsolutePath} failed. {StatusCode} {Content}",
                        stopwatch.Elapsed, request.Method, client.BuildUri(request).AbsolutePath, response?.StatusCode, response?.Content);
                }
                else
                {
                    logger?.Information("{Time} {Method} {AbsolutePath} {StatusCode}",
                        stopwatch.Elapsed, request.Method, client.BuildUri(request).AbsolutePath, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                logger?.Error(ex, ex.Message);
            }
        }

        public static RestResponse<T> Execute<T>(this RestClient client, RestRequest request, ILogger logger)
        {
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

        public static RestResponse Execute(this RestClient client, RestRequest request, ILogger logger)
        {
            RestResponse responseData = null;
            var stopwatch = Stopwatch.StartNew();

            try
            {
                return responseData = client.Execute(request);
            }
            catch (Exception ex)
            {
                return responseData = new RestResponse { ErrorException = ex, ErrorMessage = ex.Message };
            }
            finally
            {
                stopwatch.Stop();
                ExecuteToLog(client, request, responseData, logger, stopwatch);
            }
        }
    }
}
