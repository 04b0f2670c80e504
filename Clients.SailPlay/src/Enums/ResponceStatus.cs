/*
 * Response status read from JSON strings: "ok" maps to Ok and "error" to Error through
 * StringEnumConverter and EnumMember.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace Clients.SailPlay.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ResponceStatus
    {
        [EnumMember(Value = "ok")]
        Ok,
        [EnumMember(Value = "error")]
        Error
    }
}
