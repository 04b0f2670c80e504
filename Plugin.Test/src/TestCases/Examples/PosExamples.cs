/*
 * Wires loyalty-payment samples to the plugin's notifications and menu. Each order change for an
 * order with at least one customer asks the payment POS client for a limit under a fixed wallet id
 * and shows its minimum and maximum. A menu button attaches the customer found by a fixed phone
 * number to a chosen order. On navigating to the payment screen, a payment of the limit's maximum
 * sum is added using the customer's main email, unless the order already has a payment of that
 * type. Every disposable goes onto the caller's stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Awesome.Iiko.Pos.Models;
using Plugin.Extension;
using Plugin.Test.App.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Extensions;
using Resto.Front.Api.UI;

namespace Plugin.Test.TestCases.Examples
{
    public static class PosExamples
    {
        /// <summary>
        /// As a property, the string is parsed on each read; both limit lookups use this same id.
        /// </summary>
        private static Guid WalletId => Guid.Parse("a47e8e20-c0fd-11ea-aa5c-0025906bfe47");

        public static void PosLimitNotification(Stack<IDisposable> subscriptions)
        {
            subscriptions.Push(PluginContext.Notifications.OrderChanged
                .Select(item => item.Entity)
                .Subscribe(order =>
                {
                    // Orders without customers skip the limit request entirely.
                    var orderHasClients = order.CustomerIds.Any();
                    if (orderHasClients)
                    {
                        var paymentLimit = PluginContext.PaymentPosClient.GetPaymentLimit(order.Id, WalletId);
                        // Because of ?., a null limit still shows the message, with empty minimum
                        // and maximum.
                        PluginContext.Operations.AddNotificationMessage($"Бонусные лимиты минимум: {paymentLimit?.MinSum}, максимум: {paymentLimit?.MaxSum}");
                    }
                }));

            subscriptions.Push(PluginContext.Operations.AddButtonToPluginsMenu("Добавить гостя", arg => {
                IOrder order = GetOrder(arg.Item1);
                if (order == null) return;
                // Null means no client has this phone number, which is reported instead of adding
                // anyone to the order.
                var customer = PluginContext.Operations.TryGetClientByPhone(PluginContext.Credentials, "79000000000");
                if (customer == null)
                    PluginContext.Operations.AddErrorMessage("Клиент с номером 79000000000 не найден");
                else
                    PluginContext.Operations.AddClientToOrder(PluginContext.Credentials,order, customer);
            }));
        }

        public static void AutoAddIikoCardPointOnNavigatingToPaymentScreen(Stack<IDisposable> subscriptions)
        {
            subscriptions.Push(PluginContext.Notifications.NavigatingToPaymentScreen.Subscribe(arg => {
                // Requires a payment type with this name, compared ignoring case; First throws
                // when none exists.
                var iikoCardType = PluginContext.Operations.GetPaymentTypes().First(item => item.Name.Equals("iikoCard", StringComparison.OrdinalIgnoreCase));
                // Without a customer or a main email there is no credential to pay by, so no payment is added.
                var email = arg.Item1.GetCustomer()?.Emails.FirstOrDefault(item => item.IsMain);
                if (email != null)
                {
                    var data = new IikoCard51PaymentItemAdditionalData
                    {
                        Credential = email.Value,
                        SearchScope = IikoCard51SearchScope.LastCreditFromMergeGroup,
                    };

                    var paymentLimit = PluginContext.PaymentPosClient.GetPaymentLimit(arg.Item1.Id, WalletId);
                    // Item1 is the order and Item3 the editor that receives the payment; a null
                    // limit, or an existing payment with the same type id, means nothing is added,
                    // so repeated navigation adds at most one.
                    if (paymentLimit != null && !arg.Item1.Payments.Any(item => item.Type.Id == iikoCardType.Id)) {
                        // The amount is the limit's maximum sum, the highest bonus payment the
                        // limit allows.
                        arg.Item3.AddPaymentItem(paymentLimit.MaxSum, data, iikoCardType, arg.Item1, PluginContext.Credentials);
                    }
                }
            }));
        }

        /// <summary>
        /// Null when the chooser is cancelled (or there is no order to choose).
        /// </summary>
        public static IOrder GetOrder(IViewManager viewManager)
        {
            var openOrders = PluginContext.Operations.GetOrders()
                .Where(item => item.Status != OrderStatus.Closed)
                .Where(item => item.Status != OrderStatus.Deleted).ToList();
            var orderNames = openOrders.Select(item => $"№{item.Number} цена:{item.ResultSum:0.00}").ToList();
            int orderIndex = viewManager.ShowChooserPopup("Выбор заказа", orderNames);
            return orderIndex < 0 ? null : openOrders[orderIndex];
        }
    }
}
