using Newtonsoft.Json;

namespace Clients.BraveNia.Models;
public class ConnectResponseData
{
    #region Параметры
    /// <summary>
    /// Токен авторизации
    /// </summary>
    [JsonProperty("access_token")]
    public string AccessToken { get; set; }
    /// <summary>
    /// URL API REST-сервиса
    /// </summary>
    [JsonProperty("api_url")]
    public string ApiUrl { get; set; }
    
    /// <summary>
    /// Set when the error concerns the terminal; TryGetError checks it first.
    /// </summary>
    [JsonProperty("terminal")]
    public Terminal Terminal { get; set; }
    /// <summary>
    /// Checked last by TryGetError, after Terminal and RegistrationToken.
    /// </summary>
    [JsonProperty("base")]
    public Base Base { get; set; }
    /// <summary>
    /// Регистрационный токен
    /// </summary>
    [JsonProperty("registration_token")]
    public RegistrationToken RegistrationToken { get; set; }

    #endregion
}
