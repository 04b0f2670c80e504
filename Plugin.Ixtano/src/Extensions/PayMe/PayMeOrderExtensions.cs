/*
 * Turns a front order into a PayMe receipt detail, with one receipt item per product, modifier and
 * service, using product data from MenuItemsClient. ToDetail sends each root item through
 * RootItemToReceiptItem to the per-kind converters, which all end in ProductToReceiptItem. A
 * missing product or an unexpected error becomes a FiscalizationException that aborts the whole
 * receipt. CanPayMeFiscalize relies on that to test whether an order can be fiscalized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Clients.Ixtano.Models;
using Clients.PayMe.Models;
using Plugin.Ixtano.App.Exceptions;
using Resto.Front.Api.Data.Orders;
using Serilog;

namespace Plugin.Ixtano.App.Extensions.PayMe
{
    /// <summary>
    /// Предоставляет методы расширения для <see cref="IOrder"/>
    /// </summary>
    public static class PayMeOrderExtensions
    {
        /// <summary>
        /// Builds a Pay receipt and discards it, returning true only when every item converts; a
        /// missing product also shows an error message to the cashier.
        /// </summary>
        public static bool CanPayMeFiscalize(this IOrder order)
        {
            try
            {
                order.ToDetail(Clients.PayMe.Enums.ReceiptType.Pay);
                return true;
            }
            catch (FiscalizationException)
            {
                return false;
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
                return false;
            }
        }

        public static ReceiptDetail ToDetail(this IOrder order, Clients.PayMe.Enums.ReceiptType receiptType = Clients.PayMe.Enums.ReceiptType.Pay)
        {
            // ToList runs the deferred modifier conversions here, so their FiscalizationException
            // surfaces from this call.
            var items = order.Items.SelectMany(RootItemToReceiptItem).ToList();

            return new ReceiptDetail()
            {
                ReceiptType = receiptType,
                Items = items
            };
        }

        /// <summary>
        /// A missing product and any unexpected error (logged) both throw FiscalizationException to
        /// abort the whole receipt, so it never holds a null item.
        /// </summary>
        private static ReceiptItem ProductToReceiptItem(Guid productId, decimal resultSum, decimal? taxPercent, decimal amount)
        {
            try
            {
                var product = PluginContext.MenuItemsClient.GetProduct(productId);

                // The cashier sees the product's front name before the receipt is aborted.
                if (product is null)
                {
                    var productResto = PluginContext.Operations.GetProductById(productId);
                    PluginContext.Operations.AddErrorMessage($"Не удалось найти данные по товару {productResto.Name}");
                    throw new FiscalizationException();
                }

                // Price is the sum in hundredths, e.g. resultSum 45.50 gives 4550, while Count is
                // the amount converted by TryToInt32Parse. Unlike the Click item there is no Vat
                // sum, only VatPercent, which is 0 when taxPercent is null.
                return new ReceiptItem()
                {
                    Code = product.Ikpu,
                    Count = amount.TryToInt32Parse(),
                    Title = product.Name,
                    Units = product.Units.TryToUlongParse(),
                    PackageCode = product.PackageCode,
                    Price = (resultSum * 100).TryToInt32Parse(),
                    VatPercent = taxPercent != null ? taxPercent.GetValueOrDefault().TryToInt32Parse() : 0,
                };
            }
            catch (FiscalizationException)
            {
                // Rethrown unchanged, so the general catch doesn't log it or wrap it again.
                throw;
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
                throw new FiscalizationException();
            }
        }

        private static ReceiptItem ModifierItemToReceiptItem(IOrderModifierItem item)
        {
            return ProductToReceiptItem(
                    productId: item.Product.Id,
                    resultSum: item.ResultSum,
                    taxPercent: item.Product.TaxPercent,
                    amount: item.Amount);
        }

        private static IEnumerable<ReceiptItem> ProductItemToReceiptItem(IOrderProductItem productItem)
        {
            // Deferred: modifiers are converted only when the result is enumerated.
            var modifierItems = productItem.AssignedModifiers.Select(ModifierItemToReceiptItem);

            // The product comes first, then its modifiers; Union drops any item equal to one
            // already yielded.
            return new List<ReceiptItem>()
            {
                ProductToReceiptItem(productItem.Product.Id, productItem.ResultSum, productItem.Product.TaxPercent, productItem.Amount)
            }
            .Union(modifierItems);
        }

        private static IEnumerable<ReceiptItem> CompoundItemToReceiptItem(IOrderCompoundItem compoundItem)
        {
            var primaryModifierItems = compoundItem.PrimaryComponent.Modifiers.Select(ModifierItemToReceiptItem);
            var secondaryModifierItems = compoundItem.SecondaryComponent.Modifiers.Select(ModifierItemToReceiptItem);
            // The union runs common modifiers, then the primary's, then the secondary's.
            var commonModifierItems = compoundItem.CommonModifiers.Select(ModifierItemToReceiptItem).Union(primaryModifierItems).Union(secondaryModifierItems);

            // Both components take the compound item's Amount with their own sums, and come before
            // all modifiers.
            return new List<ReceiptItem>()
            {
                ProductToReceiptItem(compoundItem.PrimaryComponent.Product.Id, compoundItem.PrimaryComponent.ResultSum, compoundItem.PrimaryComponent.Product.TaxPercent, compoundItem.Amount),
                ProductToReceiptItem(compoundItem.SecondaryComponent.Product.Id, compoundItem.SecondaryComponent.ResultSum, compoundItem.SecondaryComponent.Product.TaxPercent, compoundItem.Amount),
            }
            .Union(commonModifierItems);
        }

        private static IEnumerable<ReceiptItem> ServiceItemToReceiptItem(IOrderServiceItem serviceItem)
        {
            // A service is always counted as one unit.
            return new List<ReceiptItem>()
            {
                ProductToReceiptItem(serviceItem.Service.Id, serviceItem.ResultSum, serviceItem.Service.TaxPercent, 1)
            };
        }

        private static IEnumerable<ReceiptItem> RootItemToReceiptItem(IOrderRootItem orderItem)
        {
            try
            {
                if (orderItem is IOrderProductItem productItem) return ProductItemToReceiptItem(productItem);
                if (orderItem is IOrderCompoundItem compoundItem) return CompoundItemToReceiptItem(compoundItem);
                if (orderItem is IOrderServiceItem serviceItem) return ServiceItemToReceiptItem(serviceItem);

                // Other root item kinds add nothing, so the receipt is built without them.
                Log.Warning("Был обнаружен необработанный наследник IOrderRootItem: {Type}", orderItem.GetType());
                return Enumerable.Empty<ReceiptItem>();
            }
            catch (FiscalizationException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Any other error is logged and rewrapped, so callers only need to catch
                // FiscalizationException.
                Log.Error(ex, ex.Message);
                throw new FiscalizationException();
            }
        }
    }
}
