/*
 * Order helpers for the terminal. One flags a delivery problem, retrying while the order is locked
 * by an editor. One moves a kitchen-screen order into processing. One prints newly added items and
 * then starts cooking the printed ones. Each step that writes re-reads the order first, because an
 * order object is a snapshot and goes stale after any change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Polly;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Serilog;

namespace Plugin.Ixtano.App.Extensions.Order
{
    public static class OrderExtensions
    {
        /// <summary>
        /// Re-reads the order by its Id. A null order is looked up with Guid.Empty.
        /// </summary>
        public static global::Resto.Front.Api.Data.Orders.IOrder GetCurrentVersion(this global::Resto.Front.Api.Data.Orders.IOrder order)
        {
            return PluginContext.Operations.GetOrderById(order?.Id ?? Guid.Empty);
        }

        public static global::Resto.Front.Api.Data.Orders.IOrder SetDeliveryProblem(this global::Resto.Front.Api.Data.Orders.IOrder order, IOperationService operationService, string comment)
        {
            // Retries only while the attempt returns false, which happens only when the order is
            // in use. There are up to 120 retries 2 s apart, so waiting stops after about 4
            // minutes.
            Policy.HandleResult<bool>(i => !i)
                .WaitAndRetry(120, _ => TimeSpan.FromSeconds(2), (result, timeSpan, retryNumber, context) => { })
                .Execute(() =>
                {
                    try
                    {
                        // Each attempt re-reads the order so it edits the latest version.
                        order = GetCurrentVersion(order);
                        operationService.SetDeliveryProblem(comment, order);
                        return true;
                    }
                    catch (Resto.Front.Api.Exceptions.EntityAlreadyInUseException)
                    {
                        // The operator sees this warning on every locked attempt, asking them to
                        // close the editor that holds the order.
                        PluginContext.Operations.AddWarningMessage("Заказ был помечен как проблемный, пожалуйста закройте окно редактора, для завершения операции.", TimeSpan.FromSeconds(2));
                        return false;
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, ex.Message);
                        // Any other failure is logged and returns true, so it ends the retries
                        // instead of repeating them.
                        return true;
                    }
                });

            // Returns the version read at the start of the last attempt, before that attempt
            // submitted its changes.
            return order;
        }

        public static void DoKitchenScreenCooking(this global::Resto.Front.Api.Data.Orders.IOrder order, IOperationService operationService)
        {
            if (order == null)
            {
                throw new ArgumentNullException(nameof(order));
            }

            // The kitchen order is matched through BaseOrderId. If several match, the first one
            // found is used.
            var kitchenOrders = operationService.GetKitchenOrders();
            var kitchenOrder = kitchenOrders.FirstOrDefault(item => item.BaseOrderId.Equals(order.Id));

            if (kitchenOrder == null)
            {
                Log.Information("Заказ {OrderNum}:{OrderId} не был найден на кухонном экране.", order.Number, order.Id);
                return;
            }

            // Collects separate, non-deleted modifiers. For a product item these are its own
            // modifiers. For a compound item they are the common, primary and secondary modifiers,
            // with any null list treated as empty.
            var separateModifierItems = kitchenOrder.Items
                .SelectMany(item =>
                {
                    switch (item)
                    {
                        case Resto.Front.Api.Data.Kitchen.IKitchenOrderProductItem productItem:
                        {
                            return productItem.Modifiers;
                        }
                        case Resto.Front.Api.Data.Kitchen.IKitchenOrderCompoundItem compoundItem:
                        {
                            var modifiers = (compoundItem.CommonModifiers
                                    ?? new List<Resto.Front.Api.Data.Kitchen.IKitchenOrderModifierItem>())
                                .Concat(compoundItem.PrimaryComponent?.Modifiers
                                    ?? new List<Resto.Front.Api.Data.Kitchen.IKitchenOrderModifierItem>())
                                .Concat(compoundItem.SecondaryComponent?.Modifiers
                                    ?? new List<Resto.Front.Api.Data.Kitchen.IKitchenOrderModifierItem>());
                            return modifiers;
                        }
                        default:
                            // Any other kitchen item type aborts the whole call.
                            throw new NotSupportedException();
                    }
                })
                .Where(item => item.IsSeparate)
                .Where(item => !item.Deleted)
                .ToList();
            // Every non-deleted item is moved, whatever its current processing status.
            var cookingItems = kitchenOrder.Items
                .Where(item => !item.Deleted)
                .ToList();

            operationService.ChangeKitchenOrderItemsProcessingStatus(kitchenOrder, cookingItems, separateModifierItems, Resto.Front.Api.Data.Kitchen.KitchenOrderItemProcessingStatus.Processing1);
        }

        public static void DoCooking(this global::Resto.Front.Api.Data.Orders.IOrder order, IOperationService operationService)
        {
            if (order == null)
            {
                throw new ArgumentNullException(nameof(order));
            }

            var credentials = PluginContext.Credentials;
            // The first pass sends items still in the Added state to print.
            var readyToPrintOrderItems = order.Items
                .OfType<IOrderCookingItem>()
                .Where(item => item.Status == OrderItemStatus.Added)
                .ToList();
            if (readyToPrintOrderItems.Any())
            {
                operationService.PrintOrderItems(credentials, order, readyToPrintOrderItems);
            }

            // The order is re-read so the second pass sees the print times set by printing.
            order = order.GetCurrentVersion();
            // Selects items that are printed but not started and whose status is no later than
            // CookingStarted. For example, an item just printed in the first pass is picked here.
            var startCookingOrderItems = order.Items
                .OfType<IOrderCookingItem>()
                .Where(item => item.PrintTime != null)
                .Where(item => item.CookingStartTime == null)
                .Where(item => item.Status <= OrderItemStatus.CookingStarted)
                .ToList();
            if (startCookingOrderItems.Any())
            {
                order = order.GetCurrentVersion();
                operationService.StartProductsCooking(credentials, order, startCookingOrderItems);
            }
        }
    }
}
