/*
 * Builds a RestSharp client for the configured server and posts the store department id, key and
 * PIN as a form-encoded body to the login endpoint. The constructor sets up the client once with a
 * 5-second timeout, at most one redirect and Newtonsoft JSON. Login then sends the request through
 * SafeExecute with retries, and it turns any thrown exception into an error response rather than
 * letting it escape.
 */
using Clients.SailPlay.Models;
using Clients.SailPlay.Extensions;
using RestSharp;
using RestSharp.Serializers.Json;
using Clients.SailPlay.RequestBody;
using Serilog;
using System;
using Clients.SailPlay.ResponceContent;
using System.Net.Http.Headers;
using System.Net;
using RestSharp.Serializers.NewtonsoftJson;

namespace Clients.SailPlay.Clients
{
    public class LoginClient
    {
        private const string UriPathForLogin = "api/v2/login/";

        public RestClient RestClient { get; private set; }
        public SailPlayConfig SailPlayConfig { get; private set; }

        public LoginClient(SailPlayConfig sailPlayConfig)
        {
            SailPlayConfig = sailPlayConfig;

            // ServicePointManager is a process-wide static, so this turns off Nagle for every
            // later connection in the application, not only for this client.
            ServicePointManager.UseNagleAlgorithm = false;

            var options = new RestClientOptions
            {
                BaseUrl = new Uri(SailPlayConfig.Server),
                MaxTimeout = (int)TimeSpan.FromSeconds(5).TotalMilliseconds,
                FollowRedirects = true,
                MaxRedirects = 1
            };

            RestClient = new RestClient(options);
            // Switching to Newtonsoft means the JsonProperty names on the response models are the
            // ones used when the JSON is read.
            RestClient.UseNewtonsoftJson();
        }

        public RestResponse<LoginResponceContent> Login()
        {
            try
            {
                var loginRequestBody = new LoginRequestBody(
                        SailPlayConfig.StoreDepartmentId,
                        SailPlayConfig.StoreDepartmentKey,
                        SailPlayConfig.PinCode);

                // The form body is sent as one raw request-body parameter, so
                // loginRequestBody.ToString() must already give the encoded form text.
                var request = new RestRequest(UriPathForLogin, Method.Post)
                    .AddHeader("accept", "application/json")
                    .AddHeader("content-type", "application/x-www-form-urlencoded")
                    .AddParameter("application/x-www-form-urlencoded", loginRequestBody.ToString(), ParameterType.RequestBody);

                // With retryCount 3 and sleepSeconds 0, a response that has status 0 or an
                // exception is tried up to 4 times in all, with no pause between tries.
                return RestClient.SafeExecute<LoginResponceContent>(request, Log.Logger, retryCount: 3, sleepSeconds: 0);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Authorization request failed with error: {ErrorMessage}", ex.Message);
                // The returned failure response carries the exception and its message, so callers
                // check ErrorException instead of catching.
                return new RestResponse<LoginResponceContent> { ErrorException = ex, ErrorMessage = ex.Message };
            }
        }
    }
}
