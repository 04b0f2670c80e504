/*
 * Keeps kitchen orders in step with closed front orders and offers an extension that pushes an
 * order's dishes into cooking. When a non-delivery order reaches Closed, its Id is recorded and
 * its matching kitchen order has all items moved through every processing status up to Served.
 * DoCooking prints any unprinted dishes, reloads the order, and then starts cooking for printed
 * dishes that have not started yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Resto.Front.Api;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Kitchen;
using Resto.Front.Api.Data.Orders;
using Serilog;


namespace Plugin.Test.TestCases.Examples
{
    public static class KitchenScreenExamples
    {
        /// <summary>
        /// Static and shared across calls. Each ChangeOrderSubscribeSafe call replaces it, and the
        /// Do step then appends to the new list.
        /// </summary>
        private static List<Guid> closedOrderIds;
        public static void ChangeOrderSubscribeSafe(Stack<IDisposable> subscriptions)
        {
            // The list starts with orders already closed when the subscription is made. Later
            // closures are appended, so an order that changes again while closed is added again.
            closedOrderIds = PluginContext.Operations.GetOrders().Where(item => item.Status == OrderStatus.Closed).Select(item => item.Id).ToList();
            subscriptions.Push(PluginContext.Notifications.OrderChanged
                .Where(entity => !(entity.Entity is IDeliveryOrder))
                .Where(entity => entity.Entity.Status == OrderStatus.Closed)
                .Select(entity => entity.Entity)
                .Do(order => closedOrderIds.Add(order.Id))
                .Subscribe(order =>
                {
                    try
                    {
                        // First throws when no kitchen order has this BaseOrderId; the catch below
                        // logs it, and the subscription stays alive.
                        var kitchenOrder = PluginContext.Operations.GetKitchenOrders().First(item => item.BaseOrderId.Equals(order.Id));
                        // The same items, with no modifiers, are stepped through Idle, Processing1
                        // to 4, Processed and Served in that order, one call per status.
                        PluginContext.Operations.ChangeKitchenOrderItemsProcessingStatus(kitchenOrder, kitchenOrder.Items, Array.Empty<IKitchenOrderModifierItem>(), KitchenOrderItemProcessingStatus.Idle);
                        PluginContext.Operations.ChangeKitchenOrderItemsProcessingStatus(kitchenOrder, kitchenOrder.Items, Array.Empty<IKitchenOrderModifierItem>(), KitchenOrderItemProcessingStatus.Processing1);
                        PluginContext.Operations.ChangeKitchenOrderItemsProcessingStatus(kitchenOrder, kitchenOrder.Items, Array.Empty<IKitchenOrderModifierItem>(), KitchenOrderItemProcessingStatus.Processing2);
                        PluginContext.Operations.ChangeKitchenOrderItemsProcessingStatus(kitchenOrder, kitchenOrder.Items, Array.Empty<IKitchenOrderModifierItem>(), KitchenOrderItemProcessingStatus.Processing3);
                        PluginContext.Operations.ChangeKitchenOrderItemsProcessingStatus(kitchenOrder, kitchenOrder.Items, Array.Empty<IKitchenOrderModifierItem>(), KitchenOrderItemProcessingStatus.Processing4);
                        PluginContext.Operations.ChangeKitchenOrderItemsProcessingStatus(kitchenOrder, kitchenOrder.Items, Array.Empty<IKitchenOrderModifierItem>(), KitchenOrderItemProcessingStatus.Processed);
                        PluginContext.Operations.ChangeKitchenOrderItemsProcessingStatus(kitchenOrder, kitchenOrder.Items, Array.Empty<IKitchenOrderModifierItem>(), KitchenOrderItemProcessingStatus.Served);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, ex.Message);
                    }
                }));
        }

        public static void DoCooking(this IOrder order)
        {
            // A null order is rejected before any kitchen operation runs.
            if (order == null)
            {
                throw new ArgumentNullException(nameof(order));
            }

            // Печатаем блюда, которые не были напечатаны.
            List<IOrderCookingItem> notPrintedItems = order.Items.OfType<IOrderCookingItem>().Where(item => item.Status == OrderItemStatus.Added).ToList();
            // The Any checks skip the API calls when there is nothing to print or start.
            if (notPrintedItems.Any())
            {
                PluginContext.Operations.PrintOrderItems(PluginContext.Credentials, order, notPrintedItems);
            }

            // Printing sets PrintTime on the items. The old snapshot would not show it, so the
            // filter below needs the reloaded order.
            order = PluginContext.Operations.GetOrderById(order.Id); // Обновляем свойства.

            // Начинаем готовку для всех напечатанных блюд (если начало готовки еще не отмечено).
            List<IOrderCookingItem> cookingItems = order.Items.OfType<IOrderCookingItem>()
                .Where(item => item.PrintTime != null)
                .Where(item => item.CookingStartTime == null).ToList();
            if (cookingItems.Any())
            {
                PluginContext.Operations.StartProductsCooking(PluginContext.Credentials, order, cookingItems);
            }
        }
    }
}
