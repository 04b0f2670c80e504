/*
 * Asks the service to send an SMS code to a phone number through one POST carrying a fixed text
 * template and the given phone. Errors are logged and returned as a RestResponse with
 * ErrorException and ErrorMessage set, so callers inspect the response instead of catching.
 */
using Clients.SailPlay.Base;
using Clients.SailPlay.Extensions;
using Clients.SailPlay.Interfaces;
using Clients.SailPlay.Models;
using Clients.SailPlay.ResponceContent;
using RestSharp;
using Serilog;
using System;

namespace Clients.SailPlay.Clients
{
    /// <summary>
    /// Implementation clients for sail play API endpoints.
    /// </summary>
    public class SenderClient : BaseSailPlayClient, ISenderClient
    {
        #region Predefined request parameters

        #region Path
        private const string UriPathForSendSmsCode = "api/v2/sender/messages/send/sms-code";
        #endregion

        #region Params
        private const string NameParamText = "text";
        private const string NameParamPhone = "phone";
        /// <summary>
        /// This literal text is sent unchanged as the text field of every request.
        /// </summary>
        private const string SmsText = "$[sms_code]";
        #endregion

        #endregion

        public SenderClient(SailPlayConfig config) : base(config)
        {
        }

        #region SendSmsCode

        public RestResponse<SmsCodeResponceContent> SendSmsCode(string phone)
        {
            try
            {
                // The request carries a 10-second timeout, separate from the client-wide 5
                // seconds.
                var request = new RestRequest
                {
                    Resource = UriPathForSendSmsCode,
                    Method = Method.Post,
                    Timeout = (int)TimeSpan.FromSeconds(10).TotalMilliseconds
                }
                .AddParameterIfNotNull(NameParamText, SmsText)
                .AddParameterIfNotNull(NameParamPhone, phone);

                // Plain Execute without caching, so every call sends a new request.
                return RestClient.Execute<SmsCodeResponceContent>(request, Log.Logger);
            }
            catch (Exception e)
            {
                Log.Error(e, "An error occurred while sending SMS: {ErrorMessage}", e.Message);
                return new RestResponse<SmsCodeResponceContent>
                {
                    ErrorException = e,
                    ErrorMessage = e.Message
                };
            }
        }
        #endregion
    }
}
