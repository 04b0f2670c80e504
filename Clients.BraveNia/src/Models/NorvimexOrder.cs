using System;
using Clients.BraveNia.Enums;
using Newtonsoft.Json;

namespace Clients.BraveNia.Models;

public class NorvimexOrder
{
    /// <summary>
    /// id
    /// </summary>
    [JsonProperty("id")]
    public int Id { get; set; }
    
    /// <summary>
    /// iikoId
    /// </summary>
    [JsonProperty("iiko_id")]
    public string IikoId { get; set; }
    
    /// <summary>
    /// Whether the order was checked in on the service side.
    /// </summary>
    [JsonProperty("checked_in")]
    public bool CheckedIn { get; set; }
    
    /// <summary>
    /// ID чека, как UInt64
    /// </summary>
    [JsonProperty("checkin_id")]
    public ulong? CheckinId { get; set; }
        
    /// <summary>
    /// Дата создания в РФС
    /// </summary>
    [JsonProperty("checked_in_at")]
    public DateTime CheckedInAt { get; set; }
        
    /// <summary>
    /// Текстовый статус отправки в Checkin, значения:
    /// "no_sync" — чек не был отправлен в checkin
    /// "in_progress" — обрабатывается
    /// "success" — обработан и успешно начислено/списано
    /// "error" — произошла ошибка обработки (подробности в checkin_payload)
    /// </summary>
    [JsonProperty("checkin_status")]
    public string CheckinStatus { get; set; }
    
    /// <summary>
    /// Отправлен в Iiko, CheckinService
    /// </summary>
    [JsonProperty("checkin_service")]
    public CheckinService CheckinService { get; set; } = CheckinService.Iiko;
    
    /// <summary>
    /// Информация об ошибке (если такова есть)
    /// </summary>
    [JsonProperty("checkin_payload")]
    public object CheckinPayload { get; set; }
}
