/*
 * Copies a Product into a transfer object whose equality and hash use Id, Ikpu, PackageCode and
 * Name, but ignore Units.
 */
using System;

namespace Clients.Ixtano.Models;

public sealed class ProductDto
{
    public Guid Id { get; set; }
    public string Ikpu { get; set; }
    public string PackageCode { get; set; }
    public string Name { get; set; }
    public string Units { get; set; }

    /// <summary>
    /// Ikpu takes the product's ClassCode, and PackageCode takes its Barcode.
    /// </summary>
    public ProductDto(Product item)
    {
        Id = item.ProductId;
        Ikpu = item.ClassCode;
        Name = item.Name;
        PackageCode = item.Barcode;
        Units = item.Units;
    }

    public override bool Equals(object obj)
    {
        // A null or non-ProductDto argument becomes null here, so it compares unequal.
        return Equals(obj as ProductDto);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(Id, Name, Ikpu, PackageCode);
    }

    private bool Equals(ProductDto that)
    {
        return that != null &&
               Equals(Id, that.Id) &&
               Ikpu == that.Ikpu &&
               PackageCode == that.PackageCode &&
               Name == that.Name;
    }
}
