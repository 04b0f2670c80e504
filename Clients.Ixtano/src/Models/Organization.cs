using System;
using Newtonsoft.Json;

namespace Clients.Ixtano.Models;

/// <summary>
/// Организация, как её отдаёт GET api/v1/organizations.
/// </summary>
public class Organization
{
    [JsonProperty("id")]
    public Guid Id { get; set; }
    [JsonProperty("inn")]
    public string Inn { get; set; }
    [JsonProperty("name")]
    public string Name { get; set; }
}
