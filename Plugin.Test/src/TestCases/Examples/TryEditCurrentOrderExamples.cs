/*
 * Registers order-edit-screen buttons that change the current order: add a guest found by phone,
 * add a product picked by name, write a random external-data value under "key", and show that
 * value. Each editing button runs an async void handler. The handler awaits Task.Run over
 * TryEditCurrentOrder, so the edit runs off the calling thread. Errors are logged at two levels:
 * inside the edit callback and around the await. Every registration's IDisposable goes onto the
 * caller's stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Test.App.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.Test.TestCases.Examples
{
    public static class TryEditCurrentOrderExamples
    {
        public static void AddRandomProductButton(Stack<IDisposable> subscriptions)
        {
            // The button's registration is kept on the stack so the caller can dispose of it
            // together with the other subscriptions.
            subscriptions.Push(PluginContext.Operations.AddButtonToOrderEditScreen("Добавить рандомное блюдо", AddRandomProduct));
        }
        
        public static void AddGuestButton(Stack<IDisposable> subscriptions)
        {
            subscriptions.Push(PluginContext.Operations.AddButtonToOrderEditScreen("Добавить гостя", AddGuest));
        }
        
        public static void AddExternalDataButton(Stack<IDisposable> subscriptions)
        {
            subscriptions.Push(PluginContext.Operations.AddButtonToOrderEditScreen("Добавить рандомный параметр", AddExternalData));
            // The viewing button reads synchronously on the callback's thread, using only the
            // order in Item1 of the tuple.
            subscriptions.Push(PluginContext.Operations.AddButtonToOrderEditScreen("Посмотреть рандомный параметр", x => GetExternalDataFromCurrentOrder(x.Item1)));
        }
        
        /// <summary>
        /// The handler awaits the edit, so exceptions from the background task reach this catch too.
        /// </summary>
        private static async void AddGuest((IOrder, IOperationService, IViewManager) data)
        {
            try
            {
                await AddGuest();
            }
            catch (Exception e)
            {
                Log.Error(e, "Неудалось добавить гостя к заказу: {ErrorMessage}", e.Message);
            }
        }
        
        private static async Task AddGuest() 
        {
            // TryEditCurrentOrder runs on a thread-pool thread. Its callback gets the current
            // order, an operation service and a view manager, and only the first two are used.
            await Task.Run(() => PluginContext.Operations.TryEditCurrentOrder(TryAddGuestToCurrentOrder));
		}

        /// <summary>
        /// Logs and swallows any failure of the edit itself. The outer catch in AddGuest therefore
        /// sees only errors thrown by Task.Run or TryEditCurrentOrder.
        /// </summary>
        private static void TryAddGuestToCurrentOrder((IOrder, IOperationService, IViewManager) data)
        {
            try
            {
                TryAddGuestToCurrentOrder(data.Item1, data.Item2);
            }
            catch (Exception e)
            {
                Log.Error(e, "Неудалось изменить текущий заказ: {ErrorMessage}", e.Message);
            }
        }
        
        private static void TryAddGuestToCurrentOrder(IOrder order, IOperationService operations)
        {
            // Looks up the client by a fixed phone number and attaches it to the order under the
            // plugin's credentials.
            var client = operations.TryGetClientByPhone(PluginContext.Credentials, "70000000000");
            operations.AddClientToOrder(PluginContext.Credentials, order, client);
        }
        
        private static async void AddRandomProduct((IOrder, IOperationService, IViewManager) data)
        {
            try
            {
                await AddRandomProduct();
            }
            catch (Exception e)
            {
                Log.Error(e, "Неудалось добавить рандомный продукт: {ErrorMessage}", e.Message);
            }
        }
        
        /// <summary>
        /// Same pattern as AddGuest: the returned task is awaited by the caller.
        /// </summary>
        private static async Task AddRandomProduct() 
        {
            await Task.Run(() => PluginContext.Operations.TryEditCurrentOrder(TryAddRandomProductToCurrentOrder));
		}

        /// <summary>
        /// Same wrapping as for the guest edit: errors in the product edit are logged here and do
        /// not reach AddRandomProduct's catch.
        /// </summary>
        private static void TryAddRandomProductToCurrentOrder((IOrder, IOperationService, IViewManager) data)
        {
            try
            {
                TryAddRandomProductToCurrentOrder(data.Item1, data.Item2);
            }
            catch (Exception e)
            {
                Log.Error(e, "Неудалось изменить текущий заказ: {ErrorMessage}", e.Message);
            }
        }

        private static void TryAddRandomProductToCurrentOrder(IOrder order, IOperationService operations)
        {
            // Matches the name as an exact string. If no product has that name, First throws
            // InvalidOperationException, and the wrapper above logs it.
            var product = operations.GetAllProducts().First(item => item.Name == "Манго Шейк");
            // The item goes to the first guest. An order with no guests makes First throw, and
            // that error is also logged by the wrapper.
            var guest = order.Guests.First();
            var session = operations.CreateEditSession();
            // Adds an amount of 1 of the product to the edit session. SubmitChanges then sends the
            // session with the plugin's credentials.
            session.AddOrderProductItem(1, product, order, guest);
            operations.SubmitChanges(PluginContext.Credentials, session);
        }

        private static async void AddExternalData((IOrder, IOperationService, IViewManager) data)
        {
            try
            {
                await AddExternalData();
            }
            catch (Exception e)
            {
                Log.Error(e, "Неудалось добавить внешние данные в заказ: {ErrorMessage}", e.Message);
            }
        }

        private static async Task AddExternalData()
        {
            await Task.Run(() => PluginContext.Operations.TryEditCurrentOrder(TryAddExternalDataToCurrentOrder));
        }

        private static void TryAddExternalDataToCurrentOrder((IOrder, IOperationService, IViewManager) data)
        {
            try
            {
                TryAddExternalDataToCurrentOrder(data.Item1, data.Item2);
            }
            catch (Exception e)
            {
                Log.Error(e, "Неудалось изменить текущий заказ: {ErrorMessage}", e.Message);
            }
        }

        private static void TryAddExternalDataToCurrentOrder(IOrder order, IOperationService operations)
        {
            var session = operations.CreateEditSession();
            // Each press stores a new Guid string under the fixed "key" that
            // GetExternalDataFromCurrentOrder reads back.
            session.AddOrderExternalData("key", Guid.NewGuid().ToString(), true, order);
            operations.SubmitChanges(PluginContext.Credentials, session);
        }
        
        private static void GetExternalDataFromCurrentOrder(IOrder order)
        {
            // Reads what is stored under "key" on the passed order and shows it as a notification
            // titled "Тестовый плагин".
            var value = PluginContext.Operations.TryGetOrderExternalDataByKey(order, "key");
            PluginContext.Operations.AddNotificationMessage(value, "Тестовый плагин");
        }
    }
}
