/*
 * Walks one new order through its lifecycle and writes a JSON snapshot after each stage: creation,
 * a second guest, two dishes, three prepayments, kitchen print plus bill, and payment. SaveOrder
 * reloads the order by Id before every snapshot and returns the fresh copy, and later stages rely
 * on that copy; for example, the second guest can only be found by name after a reload. After
 * payment, a subscription pushed onto the caller's stack writes one more snapshot if that order is
 * later storned. SaveObject is shared with the table and section checkers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using Newtonsoft.Json;
using PeanutButter.RandomGenerators;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.Extensions;
using Serilog;

#pragma warning disable 612
namespace Plugin.Test.TestCases.Examples
{
    public static partial class EntityExamples
    {
        #region SaveOrder
        public static void OrderStagesChecker(Stack<IDisposable> subscriptions)
        {

            // Создаем дирректорию и указываем путь который не должен зависить от версии плагина.
            var path = Path.Combine(PluginContext.Integration.GetDataStorageDirectoryPath(), "OrderStages");
            Directory.CreateDirectory(path);
            Log.Information("Data storage directory path: {Path}", path);

            // Создаем вариации сериализатора
            var setting = new JsonSerializerSettings
            {
                Formatting = Newtonsoft.Json.Formatting.Indented, // Каждое новое свойство с новой строки.
                NullValueHandling = NullValueHandling.Include, // Сохранять свойства со значением null.
                ReferenceLoopHandling = ReferenceLoopHandling.Serialize, // Сериализовать циклические ссылки.
                PreserveReferencesHandling = PreserveReferencesHandling.None // Не сохранять ссылки.
            };

            #region GetHostTerminalsGroup (ITerminalsGroup)
            // The host terminal group restricts the table choice below to sections served by this
            // terminal group.
            var terminalsGroup = PluginContext.Operations.GetHostTerminalsGroup();
            #endregion

            // Иногда тут надо высчитывать свойства таблиц, чтобы получить результат. В этом случае ставится First. 
            #region Создать заказ (IOrder)

            // Выбираем первую попавшую таблицу, на данной iiko конфигурации.
            var table = PluginContext.Operations.GetTables().First(item => item.RestaurantSection?.TerminalsGroup?.Id == terminalsGroup.Id);

            // Заранее выбираем блюда и тип оплаты.
            var firstProduct = PluginContext.Operations.GetAllProducts().Randomize().First();
            var secondProduct = PluginContext.Operations.GetAllProducts().Randomize().First();
            // Every prepayment below uses the first payment type of External kind; First throws if
            // there is none.
            var paymentType = PluginContext.Operations.GetPaymentTypes().First(item => item.Kind == PaymentTypeKind.External);

            var session = PluginContext.Operations.CreateEditSession();
            // CreateOrder returns only a stub; the real IOrder comes from the submit result via
            // Get(newOrderStub).
            var newOrderStub = session.CreateOrder(table);
            session.AddOrderGuest("Гость 1", newOrderStub);
            var order = PluginContext.Operations.SubmitChanges(PluginContext.Credentials, session).Get(newOrderStub);

            order = SaveOrder(order, path, "Создание заказа", setting);
            #endregion

            #region Добавить еще одного гостя в заказ (IOrderGuestItem)

            session = PluginContext.Operations.CreateEditSession();
            session.AddOrderGuest("Гость 2", order);
            // The stub belongs to the first session's result only; SaveOrder reloads the order by Id.
            PluginContext.Operations.SubmitChanges(PluginContext.Credentials, session);

            // The reloaded order is required here: the next step looks up "Гость 2" by name, and a
            // stale copy would lack that guest, so First would throw.
            order = SaveOrder(order, path, "Добавление гостей", setting);
            #endregion

            #region Добавление блюд в заказ (IOrderProductItem)

            session = PluginContext.Operations.CreateEditSession();
            // Quantity 1 goes to the first guest and quantity 2 to the second; both products may
            // be the same, since each is drawn from its own shuffle.
            session.AddOrderProductItem(1, firstProduct, order, order.Guests.First(item=>item.Name== "Гость 1"));
            session.AddOrderProductItem(2, secondProduct, order, order.Guests.First(item=>item.Name== "Гость 2"));

            PluginContext.Operations.SubmitChanges(PluginContext.Credentials, session);
            order = SaveOrder(order, path, "Добавление блюд", setting);
            #endregion

            #region Добавление предоплат (IPaymentItem)

            // Prepayments total 150 + 150 + 40 = 340. Each added item is followed by a reload so
            // that ProcessPrepay receives the order in its current state.
            var paymentItem = PluginContext.Operations.AddExternalPaymentItem(150, true, null, null, paymentType, order, PluginContext.Credentials);
            order = PluginContext.Operations.GetOrderById(order.Id);

            PluginContext.Operations.ProcessPrepay(PluginContext.Credentials,
                    order,
                    paymentItem,
                    null,  // Добавочная информация, которая печатается на фискальном чеке (напрмиер, данные гостя)
                    null);
            // The order is reloaded after each prepay so the next AddExternalPaymentItem works on
            // the updated order.
            order = PluginContext.Operations.GetOrderById(order.Id);

            paymentItem = PluginContext.Operations.AddExternalPaymentItem(150, true, null, null, paymentType, order, PluginContext.Credentials);
            order = PluginContext.Operations.GetOrderById(order.Id);

            PluginContext.Operations.ProcessPrepay(PluginContext.Credentials,
                    order,
                    paymentItem,
                    null,  // Добавочная информация, которая печатается на фискальном чеке (напрмиер, данные гостя)
                    null);
            order = PluginContext.Operations.GetOrderById(order.Id);

            paymentItem = PluginContext.Operations.AddExternalPaymentItem(40, true, null, null, paymentType, order, PluginContext.Credentials);
            order = PluginContext.Operations.GetOrderById(order.Id);

            PluginContext.Operations.ProcessPrepay(PluginContext.Credentials,
                    order,
                    paymentItem,
                    null,  // Добавочная информация, которая печатается на фискальном чеке (напрмиер, данные гостя)
                    null);
            order = SaveOrder(order, path, "Добавление предоплат", setting);
            #endregion

            #region Печать чека до оплаты
            // Items still in Added status have not yet been sent to the kitchen; they are printed
            // before the bill is.
            var kitchenItems = order.Items
                .OfType<IOrderCookingItem>()
                .Where(i => i.Status == OrderItemStatus.Added).ToList();
            PluginContext.Operations.PrintOrderItems(PluginContext.Credentials, order, kitchenItems);
            // default(PrinterSelectionMode) is the enum's zero value.
            PluginContext.Operations.PrintBillCheque(PluginContext.Credentials, order, default(PrinterSelectionMode));
            order = SaveOrder(order, path, "Перевод заказа в статус пречек", setting);
            #endregion

            #region Оплата заказа
            // PayOrder is given the snapshot reloaded by the previous SaveOrder.
            PluginContext.Operations.PayOrder(PluginContext.Credentials, order);
            order = SaveOrder(order, path, "Оплата заказа", setting);


            // The handler captures order, path and setting. It matches on Id only, and SaveOrder
            // reloads the order, so the captured copy being stale does not matter.
            subscriptions.Push(PluginContext.Notifications.OrderStorned.Subscribe(param =>
                {
                    if (order.Id == param.Item1.Id)
                        SaveOrder(order, path, "Заказ отменен (сторно)", setting);
                }));

            #endregion
        }

        /// <summary>
        /// Written as an extension method. The caller must keep the returned order, because the
        /// passed-in reference is not updated.
        /// </summary>
        private static IOrder SaveOrder(this IOrder order, string path, string name, JsonSerializerSettings settings)
        {
            // Получаем обновленный заказ
            order = PluginContext.Operations.GetOrderById(order.Id);
            // Сериализуем и сохраням
            SaveObject(order, path, name, settings);
            return order;
        }
        #endregion

        /// <summary>
        /// Serialization and file errors are logged and not rethrown, so one failed snapshot does
        /// not stop the stages after it.
        /// </summary>
        private static void SaveObject(this object obj, string path, string name, JsonSerializerSettings settings)
        {
            try
            {
                Log.Information("{Text}: {@Object}", name, obj);
                // WriteAllText replaces any existing file with the same label.
                File.WriteAllText(Path.Combine(path, $"{name}.json"), JsonConvert.SerializeObject(obj, settings));
            }
            catch (Exception ex)
            {
                // The error entry renders the object with plain formatting instead of {@}
                // destructuring.
                Log.Error(ex, "{Text}: {Object}", name, obj);
            }
        }
    }
}
