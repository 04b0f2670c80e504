using Newtonsoft.Json;

namespace Clients.BraveNia.Models;

/// <summary>
/// Body of the connect POST; property names follow the JSON keys.
/// </summary>
public class ConnectRequestData
{
    #region Параметры
    
    /// <summary>
    /// Регистрационный токен
    /// </summary>
    [JsonProperty("registration_token")]
    public string RegistrationToken { get; set; }
    
    /// <summary>
    /// iiko ID
    /// </summary>
    [JsonProperty("terminal_id")]
    public string TerminalId { get; set; }

    #endregion
}
