/*
 * Posts a registration token and terminal id to the connect URL and hands back the service's
 * response, turning every failure into a response that carries the exception. Success means both
 * access_token and api_url came back; otherwise an error message is picked, thrown, then caught,
 * logged and wrapped.
 */
using System;
using Clients.BraveNia.Base;
using Clients.BraveNia.Extensions;
using Clients.BraveNia.Interfaces;
using Clients.BraveNia.Models;
using RestSharp;
using Serilog;

namespace Clients.BraveNia.Clients;

public class RegisterClient : RegisterClientBase, IRegisterClient
{

    public RegisterClient(ILogger logger, string connectUrl) : base(logger, connectUrl)
    {
    }
    
    /// <summary>
    /// Подключение к кофе с доставкой
    /// </summary>
    /// <param name="registrationToken"></param>
    /// <param name="terminalGroupId"></param>
    /// <returns></returns>
    /// <exception cref="InvalidOperationException"></exception>
    public RestResponse<ConnectResponseData> Connect(string registrationToken, string terminalGroupId)
    {
        try
        {
            // No Resource is set, so the POST goes to the connect URL itself.
            var request = new RestRequest
            {
                Method = Method.Post
            };
            var connectRequestData = new ConnectRequestData
            {
                RegistrationToken = registrationToken,                                
                TerminalId = terminalGroupId
            };
            request.AddJsonBody(connectRequestData);
            var connectResult = RestClient.Execute<ConnectResponseData>(request);
            if (connectResult.Data?.AccessToken == null || connectResult.Data?.ApiUrl == null)
            {
                // Data may be null here; the extension returns null for it, and the code falls
                // back to the raw body, then to RestSharp's ErrorMessage. Example: body
                // {"terminal":{"message":"X"}} gives an exception with message X.
                var errorString = connectResult.Data.TryGetError();
                if (errorString == null)
                {
                    if (string.IsNullOrWhiteSpace(connectResult.Content))
                    {
                        throw new InvalidOperationException(connectResult.ErrorMessage);
                    }

                    throw new InvalidOperationException(connectResult.Content);
                }
                throw new InvalidOperationException(errorString);
            }

            return connectResult;
        }
        catch (Exception exception)
        {
            Logger.Error(exception, exception.Message);
            return new RestResponse<ConnectResponseData>
            {
                ErrorException = exception,
                Content = exception.Message
            };
        }
    }
}
