/*
 * Turns a front order into a Click fiscalization request, with one fiscal item per product,
 * modifier and service, priced from the menu data returned by MenuItemsClient and tagged with the
 * organization's tax number. ToFiscalRequest fetches the organization once and passes it down
 * through RootItemToFiscalItems to the per-kind converters, which all end in ProductToFiscalItem.
 * Missing data or an unexpected error becomes a FiscalizationException, which aborts the whole
 * request. CanClickFiscalize relies on that to test an order without a payment id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Clients.Ixtano.Models;
using Clients.Click.Models;
using Plugin.Ixtano.App.Exceptions;
using Resto.Front.Api.Data.Orders;
using Serilog;

namespace Plugin.Ixtano.App.Extensions.Click
{
    /// <summary>
    /// Предоставляет методы расширения для <see cref="IOrder"/>
    /// </summary>
    public static class ClickOrderExtensions
    {
        /// <summary>
        /// Returns true only when a full request could be built; the lookups really run, so a
        /// failure also shows an error message to the cashier.
        /// </summary>
        public static bool CanClickFiscalize(this IOrder order)
        {
            try
            {
                // The payment id is left null because the request is only built as a test and then
                // discarded.
                order.ToFiscalRequest(null);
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

        public static FiscalRequest ToFiscalRequest(this IOrder order, string paymentId)
        {
            // Fetched once per request and shared by every item, since each item carries the
            // organization's Inn as its commission Tin.
            var organization = PluginContext.OrganizationClient.GetOrganization();
            if (organization is null)
            {
                Log.Warning("Не удалось найти данные по организации.");
                PluginContext.Operations.AddErrorMessage("Не удалось найти данные по организации. Проверьте конифгурацию системы Epos.");

                throw new FiscalizationException();
            }

            // ToList forces the deferred modifier conversions to run here, so a
            // FiscalizationException from any of them surfaces from this call.
            var items = order.Items.SelectMany(item => RootItemToFiscalItems(item, organization)).ToList();

            // Cash is the order total in hundredths, e.g. ResultSum 125.40 gives 12540; the int
            // cast drops any further fraction.
            return new FiscalRequest()
            {
                Cash = (int)(order.ResultSum * 100),
                PaymentId = paymentId,
                Items = items
            };
        }

        /// <summary>
        /// A missing product and any unexpected error (logged) both throw FiscalizationException,
        /// so no request is built with a null item.
        /// </summary>
        private static FiscalItem ProductToFiscalItem(Guid productId, decimal resultSum, decimal? taxPercent, decimal amount, OrganizationDto organization)
        {
            try
            {
                var product = PluginContext.MenuItemsClient.GetProduct(productId);

                // A product the menu client doesn't know is reported to the cashier by its front
                // name before the request is aborted.
                if (product is null)
                {
                    var productResto = PluginContext.Operations.GetProductById(productId);
                    PluginContext.Operations.AddErrorMessage($"Не удалось найти данные по товару {productResto.Name}");
                    throw new FiscalizationException();
                }

                // Price and Vat are in hundredths, and Vat is that percent of the whole sum, e.g.
                // resultSum 112 at 12% gives Price 11200 and Vat 11200 * 12 / 100 = 1344. A null
                // taxPercent gives 0 for both VatPercent and Vat.
                return new FiscalItem()
                {
                    Name = product.Name,
                    Spic = product.Ikpu,
                    Units = product.Units.TryToUlongParse(),
                    PackageCode = product.PackageCode,
                    Price = (resultSum * 100).TryToUlongParse(),
                    Amount = amount.TryToUlongParse(),
                    VatPercent = taxPercent != null ? taxPercent.GetValueOrDefault().TryToInt32Parse() : 0,
                    Vat = (resultSum * 100 * (taxPercent != null ? taxPercent.GetValueOrDefault().TryToInt32Parse() : 0) / 100).TryToUlongParse(),
                    CommissionInfo = new CommissionInfo()
                    {
                        Tin = organization.Inn
                    }
                };
            }
            catch (FiscalizationException)
            {
                // Rethrown as is, so the general catch below doesn't log it or wrap it again.
                throw;
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
                throw new FiscalizationException();
            }
        }

        private static FiscalItem ModifierItemToFiscalItem(IOrderModifierItem item, OrganizationDto organization)
        {
            return ProductToFiscalItem(
                    productId: item.Product.Id,
                    resultSum: item.ResultSum,
                    taxPercent: item.Product.TaxPercent,
                    amount: item.Amount,
                    organization);
        }

        private static IEnumerable<FiscalItem> ProductItemToFiscalItems(IOrderProductItem productItem, OrganizationDto organization)
        {
            // Deferred: these conversions run only when the result is enumerated, not inside this
            // method.
            var modifierItems = productItem.AssignedModifiers.Select(item => ModifierItemToFiscalItem(item, organization));

            // Union yields the product first, then its modifiers, and drops any item equal to one
            // already yielded under FiscalItem's equality.
            return new List<FiscalItem>()
            {
                ProductToFiscalItem(productItem.Product.Id, productItem.ResultSum, productItem.Product.TaxPercent, productItem.Amount, organization)
            }
            .Union(modifierItems);
        }

        private static IEnumerable<FiscalItem> CompoundItemToFiscalItems(IOrderCompoundItem compoundItem, OrganizationDto organization)
        {
            var primaryModifierItems = compoundItem.PrimaryComponent.Modifiers.Select(item => ModifierItemToFiscalItem(item, organization));
            var secondaryModifierItems = compoundItem.SecondaryComponent.Modifiers.Select(item => ModifierItemToFiscalItem(item, organization));
            var commonModifierItems = compoundItem.CommonModifiers.Select(item => ModifierItemToFiscalItem(item, organization))
                .Union(primaryModifierItems)
                .Union(secondaryModifierItems);

            // Both components use the compound item's Amount with their own sums. The result runs
            // primary, secondary, common modifiers, the primary's modifiers, then the secondary's.
            return new List<FiscalItem>()
            {
                ProductToFiscalItem(compoundItem.PrimaryComponent.Product.Id, compoundItem.PrimaryComponent.ResultSum, compoundItem.PrimaryComponent.Product.TaxPercent, compoundItem.Amount, organization),
                ProductToFiscalItem(compoundItem.SecondaryComponent.Product.Id, compoundItem.SecondaryComponent.ResultSum, compoundItem.SecondaryComponent.Product.TaxPercent, compoundItem.Amount, organization),
            }
            .Union(commonModifierItems);
        }

        private static IEnumerable<FiscalItem> ServiceItemToFiscalItems(IOrderServiceItem serviceItem, OrganizationDto organization)
        {
            // A service is always counted as one unit.
            return new List<FiscalItem>()
            {
                ProductToFiscalItem(serviceItem.Service.Id, serviceItem.ResultSum, serviceItem.Service.TaxPercent, 1, organization)
            };
        }

        /// <summary>
        /// Unknown root item types are logged and skipped; a missing product or any other error
        /// aborts the request.
        /// </summary>
        private static IEnumerable<FiscalItem> RootItemToFiscalItems(IOrderRootItem orderItem, OrganizationDto organization)
        {
            try
            {
                if (orderItem is IOrderProductItem productItem) return ProductItemToFiscalItems(productItem, organization);
                if (orderItem is IOrderCompoundItem compoundItem) return CompoundItemToFiscalItems(compoundItem, organization);
                if (orderItem is IOrderServiceItem serviceItem) return ServiceItemToFiscalItems(serviceItem, organization);

                // Other root item kinds contribute no fiscal items, so the request is built
                // without them.
                Log.Warning("Был обнаружен необработанный наследник IOrderRootItem: {Type}", orderItem.GetType());
                return Enumerable.Empty<FiscalItem>();
            }
            catch (FiscalizationException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
                throw new FiscalizationException();
            }
        }
    }
}
