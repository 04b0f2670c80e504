/*
 * Contract for reading the product menu in full, by one id, or by a list of ids.
 */
using System;
using System.Collections.Generic;
using Clients.Ixtano.Models;

namespace Clients.Ixtano.Interfaces
{
    public interface IMenuItemsClient
    {
        IEnumerable<ProductDto> GetMenuItems();

        ProductDto GetProduct(Guid productId);

        IEnumerable<ProductDto> GetProducts(List<Guid> productIds);
    }
}
