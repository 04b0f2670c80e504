using System;
using Newtonsoft.Json;

namespace Clients.Ixtano.Models;

/// <summary>
/// Товар из меню сервиса, как его отдаёт GET api/v1/products.
/// </summary>
public class Product
{
    [JsonProperty("productId")]
    public Guid ProductId { get; set; }
    /// <summary>
    /// ИКПУ
    /// </summary>
    [JsonProperty("classCode")]
    public string ClassCode { get; set; }
    [JsonProperty("name")]
    public string Name { get; set; }
    [JsonProperty("barcode")]
    public string Barcode { get; set; }
    [JsonProperty("units")]
    public string Units { get; set; }
}
