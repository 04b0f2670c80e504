using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;

namespace Plugin.Test.TestCases.Examples
{
    /// <summary>
    /// Menu buttons that attach free text to an order and read it back under one shared key.
    /// </summary>
    public static class ExternalData
    {
        public static void AddOrderExternalData(Stack<IDisposable> subscriptions)
        {
            // The key passed here must match the one read at 27, or the read button finds nothing.
            subscriptions.Push(PluginContext.Operations.AddButtonToPluginsMenu("Прицепить к заказу рандомную инфу", args => {
                var order = GetOrder(args.Item1);
                if (order == null) return;
                var editSession = PluginContext.Operations.CreateEditSession();
                // The keyboard prompt runs before the edit session is submitted, so the text is
                // fixed when the change is sent.
                editSession.AddOrderExternalData("nu tipo", args.Item1.ShowKeyboard("введи инфу которую нужно прикрепить к заказу"), true, order);
                PluginContext.Operations.SubmitChanges(PluginContext.Credentials, editSession);
            }));

            subscriptions.Push(PluginContext.Operations.AddButtonToPluginsMenu("Прочитать инфу из заказа", args => {
                var order = GetOrder(args.Item1);
                if (order == null) return;
                var data = PluginContext.Operations.TryGetOrderExternalDataByKey(order, "nu tipo");
                args.Item1.ShowOkPopup("данные в заказе", data);
            }));
        }

        /// <summary>
        /// Lists only today's orders that are neither closed nor deleted and returns the one the
        /// user picks from a chooser; null when the chooser is cancelled (or there is no order to choose).
        /// </summary>
        public static IOrder GetOrder(IViewManager viewManager)
        {
            var openOrders = PluginContext.Operations.GetOrders().Where(item => item.OpenTime.Date == DateTime.Now.Date)
                .Where(item => item.Status != OrderStatus.Closed)
                .Where(item => item.Status != OrderStatus.Deleted).ToList();
            var orderNames = openOrders.Select(item => $"№{item.Number} цена:{item.ResultSum:0.00}").ToList();
            int orderIndex = viewManager.ShowChooserPopup("Выбор заказа", orderNames);
            // The chooser index maps straight onto the filtered list, because both lists are built
            // in the same order.
            return orderIndex < 0 ? null : openOrders[orderIndex];
        }
    }
}
