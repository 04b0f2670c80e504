using System.Collections.Generic;
using Newtonsoft.Json;

namespace Clients.Ixtano.Models;

public class OrganizationData
{
    [JsonProperty("success")]
    public bool Success { get; set; }
    [JsonProperty("organizations")]
    public IEnumerable<Organization> Organizations { get; set; }
}
