using Newtonsoft.Json;

namespace Clients.BraveNia.Models;

/// <summary>
/// Shared shape of an error object; Terminal, RegistrationToken and Base only add a name to it.
/// </summary>
public class Error
{
    /// <summary>
    /// Тип ошибки
    /// </summary>
    [JsonProperty("type")]
    public string Type { get; set; }
    /// <summary>
    /// Системное имя сообщения об ошибке, которое дополнительно может иметь какие-либо параметры (см. далее)
    /// </summary>
    [JsonProperty("key")]
    public string Key { get; set; }
    /// <summary>
    /// Человекочитаемое сообщение об ошибке, отображающее ее суть; не может быть локализовано или изменяться
    /// </summary>
    [JsonProperty("message")]
    public string Message { get; set; }
    /// <summary>
    /// Parameters that go with the key, left untyped.
    /// </summary>
    [JsonProperty("options")]
    public object Options { get; set; }
    /// <summary>
    /// Имя атрибута, привязыванием к которому может быть сопоставлено данное сообщение об ошибке (заполняется
    /// только для ошибок валидации)
    /// </summary>
    [JsonProperty("attribute")]
    public string Attribute { get; set; }
}
