/*
 * Fetches the product menu through a cached GET and maps it to ProductDto values; the single- and
 * multi-product lookups both reload the full list via GetMenuItems and filter it in memory. Any
 * failure, including a missing body or an unsuccessful response, is logged as a warning and yields
 * an empty sequence, so callers cannot tell an error from an empty menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Serilog;
using LazyCache;
using RestSharp;
using Clients.Ixtano.Base;
using Clients.Ixtano.Interfaces;
using Clients.Ixtano.Models;
using Clients.Ixtano.Extensions;

namespace Clients.Ixtano.Clients
{
    /// <summary>
    /// Меню
    /// </summary>
    public class MenuItemsClient : BaseClient, IMenuItemsClient
    {
        public MenuItemsClient(IIxtanoConfig ixtanoConfig, ILogger logger,
            IAppCache appCache = null)
            : base(ixtanoConfig.MenuToken, ixtanoConfig.MenuUrl, logger, appCache)
        {
        }

        public IEnumerable<ProductDto> GetMenuItems()
        {
            try
            {
                var request = new RestRequest("/api/v1/products")
                {
                    Timeout = (int)TimeSpan.FromSeconds(30).TotalMilliseconds
                };
                // A one-day TimeSpan is passed to the cached call along with the logger and cache.
                var responseProducts = RestClient.CachedExecute<ProductsData>(request, Logger, AppCache, TimeSpan.FromDays(1));
                var productsData = responseProducts?.Data;
                if (productsData == null)
                {
                    throw new HttpRequestException(responseProducts.Content);
                }
                // A body reporting Success false yields an empty list before the HTTP status is
                // checked.
                if (!productsData.Success)
                {
                    return Enumerable.Empty<ProductDto>();
                }
                if (responseProducts.IsSuccessful)
                {
                    var productDtos = productsData.Products.Select(item => new ProductDto(item));
                    // The HashSet drops products that are equal under ProductDto's own equality,
                    // so duplicates in the response appear once.
                    return new HashSet<ProductDto>(productDtos).AsEnumerable();
                }
                else
                {
                    throw new HttpRequestException(responseProducts.Content);
                }
            }
            catch (Exception e)
            {
                Logger.Warning("При попытке получить меню из службы Ромашка, произошел сбой: {ErrorMessage}", e.Message);
                return Enumerable.Empty<ProductDto>();
            }
        }

        public ProductDto GetProduct(Guid productId)
        {
            var products = GetMenuItems();
            return products.FirstOrDefault(item => item.Id == productId);
        }

        public IEnumerable<ProductDto> GetProducts(List<Guid> productIds)
        {
            var products = GetMenuItems();
            // For ids [A, C] and a menu holding A and B, only A is returned; unknown ids are
            // ignored.
            return products.Where(item => productIds.Contains(item.Id));
        }
    }
}
