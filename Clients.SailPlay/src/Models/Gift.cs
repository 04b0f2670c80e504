/*
 * Flat gift entry built by CalcResponceContent.GetGifts, one per reward SKU.
 */
using System;

namespace Clients.SailPlay.Models
{
    public sealed class Gift
    {
        public Guid Sku { get; set; }
        public decimal Price { get; set; }
    }
}
