/*
 * Registers sample plugins-menu buttons and notification subscriptions, pushing each disposable
 * onto the caller's stack. Check_ET_5 creates an ET_5 folder in the plugin's data storage
 * directory and adds four buttons. Two of them add or delete a guest on an order picked through
 * chooser popups. The other two write users of type Position, or all products, as JSON files into
 * that folder. SampleDelivery logs delivery orders that change while neither closed nor deleted,
 * and also logs cafe session closing. GetOrder and GetGuest map a chooser index back to the listed
 * item.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using Newtonsoft.Json;
using Plugin.Test.App.Extensions;
using Resto.Front.Api.Data.Checks;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Extensions;

namespace Plugin.Test.TestCases.Examples
{
    public static class OldExamples
    {
        public static void Check_ET_5(System.Collections.Generic.Stack<System.IDisposable> subscriptions)
        {
            var dataPath = Path.Combine(PluginContext.Integration.GetDataStorageDirectoryPath(), "ET_5");
            // CreateDirectory does nothing when the folder already exists; the path is captured by
            // the export buttons below.
            Directory.CreateDirectory(dataPath);
            Serilog.Log.Information("Data storage directory path: {Path}", dataPath);

            // ReferenceLoopHandling.Ignore drops properties that point back to an object already
            // being written, so cyclic API object graphs serialize without an exception;
            // Formatting.None writes each file on one line.
            var setting = new JsonSerializerSettings
            {
                Formatting = Formatting.None,
                NullValueHandling = NullValueHandling.Include,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                PreserveReferencesHandling = PreserveReferencesHandling.None,
                ObjectCreationHandling = ObjectCreationHandling.Replace
            };
            subscriptions.Push(PluginContext.Operations.AddButtonToPluginsMenu("Добавить гостя", param =>
            {
                // Any exception from choosing, typing or the API call lands in the catch and is
                // shown for ten seconds instead of escaping the menu callback.
                try
                {
                    var order = GetOrder(param.Item1);
                    var userName = param.Item1.ShowKeyboard("Введите имя пользователя");
                    // A new Guid is the guest's id, and the call goes straight through Operations
                    // with the plugin credentials, without an edit session.
                    PluginContext.Operations.AddOrderGuest(Guid.NewGuid(), userName, order, PluginContext.Credentials);
                    PluginContext.Operations.AddNotificationMessage("Добавлен гость", "Sample", TimeSpan.FromSeconds(2));
                }
                catch (Exception e)
                {
                    PluginContext.Operations.AddErrorMessage(e.Message, "Sample", TimeSpan.FromSeconds(10));
                }
            }));

            subscriptions.Push(PluginContext.Operations.AddButtonToPluginsMenu("Удалить гостя", param =>
            {
                try
                {
                    var order = GetOrder(param.Item1);
                    // The guest is picked from the chosen order's own guest list, so it belongs to
                    // the order passed to DeleteOrderGuest.
                    var guest = GetGuest(param.Item1, order);
                    PluginContext.Operations.DeleteOrderGuest(order, guest, PluginContext.Credentials);
                    PluginContext.Operations.AddNotificationMessage("Гость удален", "Sample", TimeSpan.FromSeconds(2));
                }
                catch (Exception e)
                {
                    PluginContext.Operations.AddErrorMessage(e.Message, "Sample", TimeSpan.FromSeconds(10));
                }
            }));
            subscriptions.Push(PluginContext.Operations.AddButtonToPluginsMenu("Выгрузить список офиков", param =>
            {
                try
                {
                    // Where is deferred, so the filter runs while SerializeObject enumerates it,
                    // and a failure there is still caught below.
                    var usersList = PluginContext.Operations.GetUsers().Where(item => item.Type == UserType.Position);
                    // WriteAllText replaces any earlier export with the same file name.
                    File.WriteAllText(Path.Combine(dataPath, "Список сотрудников.json"), JsonConvert.SerializeObject(usersList, setting));
                    PluginContext.Operations.AddNotificationMessage("Список офиков выгружен", "Sample", TimeSpan.FromSeconds(2));
                }
                catch (Exception e)
                {
                    PluginContext.Operations.AddErrorMessage(e.Message, "Sample", TimeSpan.FromSeconds(10));
                }
            }));
            subscriptions.Push(PluginContext.Operations.AddButtonToPluginsMenu("Выгрузить список блюд", param =>
            {
                try
                {
                    var productsList = PluginContext.Operations.GetAllProducts();
                    File.WriteAllText(Path.Combine(dataPath, "Список блюд.json"), JsonConvert.SerializeObject(productsList, setting));
                    PluginContext.Operations.AddNotificationMessage("Список блюд выгружен", "Sample", TimeSpan.FromSeconds(2));
                }
                catch (Exception e)
                {
                    PluginContext.Operations.AddErrorMessage(e.Message, "Sample", TimeSpan.FromSeconds(10));
                }
            }));
        }

        public static void SampleDelivery(Stack<IDisposable> subscriptions)
        {
            // Status is checked on each notification's entity, so changes to orders that are
            // already closed or deleted are not logged.
            subscriptions.Push(PluginContext.Notifications.DeliveryOrderChanged
                .Select(item => item.Entity)
                .Where(item => item.Status != OrderStatus.Closed)
                .Where(item => item.Status != OrderStatus.Deleted)
                .Subscribe(order =>
                {
                    try
                    {
                        Serilog.Log.Information("DeliveryOrderChanged");
                        // The @ in {@Order} makes Serilog destructure the order into its
                        // properties rather than log its ToString.
                        Serilog.Log.Information("Order: {@Order}", order);
                    }
                    catch (Exception e)
                    {
                        Serilog.Log.Error(e, "{ErrorMessage}", e.Message);
                    }
                }));
            subscriptions.Push(PluginContext.Notifications.CafeSessionClosing.Subscribe(args =>
            {
                Serilog.Log.Information("CafeSessionClosing");
            }));
        }

        /// <summary>
        /// Lists orders of any date that are neither closed nor deleted, each shown as number and
        /// result sum with two decimals, e.g. number 12 with sum 350 appears as №12 цена:350.00.
        /// </summary>
        public static IOrder GetOrder(Resto.Front.Api.UI.IViewManager viewManager)
        {
            var openOrders = PluginContext.Operations.GetOrders()
                .Where(item => item.Status != OrderStatus.Closed)
                .Where(item => item.Status != OrderStatus.Deleted).ToList();
            var orderNames = openOrders.Select(item => $"№{item.Number} цена:{item.ResultSum:0.00}").ToList();
            int orderIndex = viewManager.ShowChooserPopup("Выбор заказа", orderNames);
            // The chooser index is used directly as a position in openOrders, the same list the
            // names were built from, so both lists must keep the same order.
            return openOrders[orderIndex];
        }

        public static IOrderGuestItem GetGuest(Resto.Front.Api.UI.IViewManager viewManager, IOrder order)
        {
            // Each guest is shown by its id prefixed with №.
            var guestsNames = order.Guests.Select(item => $"№{item.Id}").ToList();
            int guestIndex = viewManager.ShowChooserPopup("Выбор гостя", guestsNames);
            // The index is mapped back by enumerating Guests a second time, relying on it yielding
            // guests in the same order as when the names were built.
            return order.Guests.ToList()[guestIndex];
        }
    }
}
