/*
 * Attaches login credentials to outgoing requests. It logs in again through LoginClient when no
 * login result is held or the last success is 12 hours old. A successful login stores the token on
 * the instance and in a static property visible to every instance. Failures are logged and handed
 * back as a faulted task rather than thrown.
 */
using Clients.SailPlay.Clients;
using Clients.SailPlay.Models;
using Clients.SailPlay.ResponceContent;
using RestSharp;
using RestSharp.Authenticators;
using Serilog;
using System;
using System.Security.Authentication;
using System.Threading.Tasks;

namespace Clients.SailPlay.Base
{
    public class SailPlayAuthenticator : IAuthenticator
    {
        private const string NameParamStoreDepId = "store_department_id";
        private const string NameParamToken = "token";

        private readonly SailPlayConfig SailPlayConfig;
        /// <summary>
        /// Static, so the last token received by any authenticator instance is shared by all, while
        /// login data and date stay per instance.
        /// </summary>
        public static string Token { get; private set; }

        private LoginResponceContent _lastAuthenticationData;
        private DateTime _lastAuthenticationDate = DateTime.MinValue;

        public SailPlayAuthenticator(SailPlayConfig sailPlayConfig)
        {
            SailPlayConfig = sailPlayConfig;
        }

        public ValueTask Authenticate(RestClient client, RestRequest request)
        {
            try
            {
                var now = DateTimeOffset.Now;
                // Example: a login at 08:00 is reused until 20:00, and the first request at or
                // after 20:00 logs in again; the clock is local time from DateTimeOffset.Now.
                if (_lastAuthenticationData == null || now.DateTime >= _lastAuthenticationDate.AddHours(12))
                {
                    var response = new LoginClient(SailPlayConfig).Login();
                    _lastAuthenticationData = response?.Data;
                    if (_lastAuthenticationData == null)
                        throw new AuthenticationException("An empty response was received.");
                    if (_lastAuthenticationData.Status != Enums.ResponceStatus.Ok)
                        throw new AuthenticationException($"The service reported with an error: {response.Content}.");
                    if (string.IsNullOrWhiteSpace(_lastAuthenticationData.Token))
                        throw new AuthenticationException($"Empty token received: {response.Content}.");

                    // The date is only recorded after every check passes, so a failed login is
                    // retried on the next request.
                    Token = _lastAuthenticationData.Token;
                    _lastAuthenticationDate = now.DateTime;
                }
                // Only POST requests get the token and store department id; AddOrUpdateParameter
                // replaces values already present on the request.
                if (request.Method == Method.Post)
                {
                    request
                      .AddOrUpdateParameter(NameParamToken, _lastAuthenticationData?.Token)
                      .AddOrUpdateParameter(NameParamStoreDepId, SailPlayConfig.StoreDepartmentId);
                }

                return new ValueTask();
            }
            catch (Exception e)
            {
                Log.Error(e, "Authentication failed: {ErrorMessage}", e.Message);
                // The exception travels inside the returned ValueTask, so it surfaces when the
                // request pipeline awaits it.
                return new ValueTask(Task.FromException(e));
            }
        }
    }
}
