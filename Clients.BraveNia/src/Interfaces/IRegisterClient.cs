using Clients.BraveNia.Models;
using RestSharp;

namespace Clients.BraveNia.Interfaces;
/// <summary>
/// Registers a terminal with the delivery service.
/// </summary>
public interface IRegisterClient
{
    /// <summary>
    /// Подключение к кофе с доставкой
    /// </summary>
    /// <param name="registrationToken"></param>
    /// <param name="terminalGroupId"></param>
    /// <returns></returns>
    /// <exception cref="InvalidOperationException"></exception>
    RestResponse<ConnectResponseData> Connect(string registrationToken, string terminalGroupId);
}
