/*
 * Deserialization shape that reads a type string and a read-only list of string values from the
 * vals key.
 */
using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Clients.SailPlay.Models
{
    public class Attribute
    {
        [JsonProperty("vals")]
        public ReadOnlyCollection<string> Vals { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
    }
}
