/*
 * Check send status whose JSON form is the snake_case EnumMember value via StringEnumConverter, so
 * NoSync serializes as "no_sync". NorvimexOrder keeps status as a plain string.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace Clients.BraveNia.Enums;
/// <summary>
/// Текстовый статус отправки в Checkin
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum CheckinStatus
{
    [EnumMember(Value = "no_sync")]
    NoSync,
    [EnumMember(Value = "in_progress")]
    InProgress,
    [EnumMember(Value = "success")]
    Success,
    [EnumMember(Value = "error")]
    Error,
    
}
