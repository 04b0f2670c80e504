using System.Collections.Generic;
using Newtonsoft.Json;

namespace Clients.Ixtano.Models;

public class ProductsData
{
    [JsonProperty("success")]
    public bool Success { get; set; }
    [JsonProperty("products")]
    public IEnumerable<Product> Products { get; set; }
}
