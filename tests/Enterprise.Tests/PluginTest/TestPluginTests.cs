/*
 * Exercises the test plug-in end to end inside the in-memory terminal. Each test gets a fresh
 * terminal and a started EntryPoint from the base class fields. It then drives the terminal as a
 * cashier would, by creating orders, queueing dialog answers, pressing buttons and closing orders
 * and sessions. Finally it checks the terminal's log lines, messages, popups, orders and written
 * files. Dialog answers are queued before the press that asks for them, and work the plug-in
 * finishes on other threads is awaited with WaitFor instead of asserted at once.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Autofac;
using Plugin;
using Plugin.Test.App.Models;
using Plugin.Test.App.Workers;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Stand;
using Xunit;

namespace Enterprise.Tests.PluginTest
{
    /// <summary>The test plug-in (006/008/011) started in the in-memory terminal.</summary>
    public abstract class TestPluginRun : IDisposable
    {
        /// <summary>
        /// Field initialisers run in textual order, so the terminal is started before EntryPoint is
        /// built and the plug-in's start-up log lines land in this terminal.
        /// </summary>
        internal readonly Terminal T = Terminal.Start();
        internal readonly EntryPoint Entry = new EntryPoint();

        /// <summary>
        /// xUnit builds a new instance per test, so each test starts with its own terminal and
        /// plug-in, and this stops the plug-in afterwards.
        /// </summary>
        public void Dispose() => Entry.Dispose();

        /// <summary>
        /// True when any log line has exactly this level and a message containing the text; it is a
        /// substring match, so the text need not be the whole message.
        /// </summary>
        internal bool Logged(string level, string text) => T.LogLines.Any(l => l.Level == level && l.Message.Contains(text));

        /// <summary>Answers the examples' order chooser with this order's line.</summary>
        internal void Choose(IOrder order) => T.EnqueueAnswer($"№{order.Number} цена:{order.ResultSum:0.00}");

        /// <summary>
        /// Polls up to 100 times at 50 ms, about five seconds in all, then asserts once more so a
        /// condition that never turns true fails the test instead of passing silently.
        /// </summary>
        internal static void WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++) Thread.Sleep(50);
            Assert.True(condition());
        }
    }

    public sealed class TestPluginTests : TestPluginRun
    {
        [Fact]
        public void StartsAndStopsCleanly_RegistrationOfItsPaymentSystemRefused()
        {
            Assert.True(Logged("Warn", "Start project:\"iiko-test\""));
            Assert.True(Logged("Info", "TestPaymentProcessor\" wasn't registered."));
            // The only exception allowed in the log is the FormatException that the logging
            // example writes at Error level, checked in the logging test below.
            Assert.DoesNotContain(T.LogLines, l => l.Exception != null && !(l.Exception is FormatException));
            Entry.Dispose();
            Assert.Empty(T.PluginMenuButtons.Concat(T.OrderEditButtons));
            var messages = T.Messages.Count;
            // After disposal the plug-in must have removed its buttons and stopped reacting to
            // orders: a new order adds no message, and its stop line is the last one logged.
            T.CreateOrder();
            Assert.Equal(messages, T.Messages.Count);
            Assert.Equal("Plugin stopped.", T.LogLines.Last().Message);
        }

        [Fact]
        public void LogReachesTerminalLogThroughIikoSink()
        {
            // The same text is written at all three levels, and an object is logged both by its
            // type name and with a nested string property.
            Assert.True(Logged("Info", "Some text") && Logged("Warn", "Some text") && Logged("Error", "Some text"));
            Assert.True(Logged("Info", "Logging an object: LogObject"));
            Assert.True(Logged("Info", "\"Some text in nested object\""));
            Assert.Contains(T.LogLines, l => l.Level == "Error" && l.Exception is FormatException);
        }

        [Fact]
        public void DemoNoticeOnEveryOrderChange()
        {
            var order = T.CreateOrder();
            T.AddProduct(order.Id, "1002");
            // Creating the order and adding a product each change it, so exactly two notices
            // carrying this order's number are expected.
            Assert.Equal(2, T.Messages.Count(m => m.PluginName == "Наименование плагина"
                && m.Text == $"Сообщение для пользователя об изменении заказа номер {order.Number}!"));
        }

        [Fact]
        public void PluginsMenuButtons()
        {
            // The name and then the phone are queued before the press, in the order the client
            // dialog asks for them.
            T.EnqueueAnswer("Анна");
            T.EnqueueAnswer("71112223344");
            T.PressButton("Создать клиента");
            // Client creation completes off the test thread, so the test polls for the client by
            // phone.
            WaitFor(() => T.Operations.TryGetClientByPhone(T.Credentials, "71112223344") != null);

            var order = T.CreateOrder();
            // Each order-related menu button first asks for an order, so Choose is queued before
            // every such press.
            Choose(order);
            T.EnqueueAnswer("инфа");
            T.PressButton("Прицепить к заказу рандомную инфу");
            Choose(order);
            T.PressButton("Прочитать инфу из заказа");
            Assert.Contains(T.Popups, p => p.Contains("данные в заказе: инфа"));

            Choose(order);
            T.EnqueueAnswer("Мария");
            T.PressButton("Добавить гостя", 2);
            Assert.Contains(T.GetOrder(order.Id).Guests, g => g.Name == "Мария");

            Choose(order);
            T.EnqueueAnswer(0);
            T.PressButton("Удалить гостя");
            // After deleting one guest, exactly one guest must remain on the order.
            Assert.Single(T.GetOrder(order.Id).Guests);

            T.PressButton("Выгрузить список офиков");
            T.PressButton("Выгрузить список блюд");
            // Both export buttons write their JSON files into this folder under the terminal's
            // data storage directory.
            var folder = Path.Combine(T.DataStorageDirectory, "ET_5");
            Assert.True(File.Exists(Path.Combine(folder, "Список сотрудников.json")));
            Assert.Contains("Манго Шейк", File.ReadAllText(Path.Combine(folder, "Список блюд.json")));

            // The plug-in's user is found by the PIN the plug-in logs in with; changing that PIN
            // means the plug-in's PIN no longer matches.
            T.Operations.GetUsers().Cast<Resto.Front.Api.Stand.Entities.User>().Single(u => u.Pin == Plugin.Extension.Consts.IikoUserPin).Pin = "0000";
            T.EnqueueAnswer("Олег");
            T.EnqueueAnswer("71112223355");
            T.PressButton("Создать клиента"); // the plug-in's user can't log in: the submit fails on the pool thread
            // The error is raised on the pool thread, so it is waited for; afterwards the phone
            // must still be unknown to the terminal.
            WaitFor(() => T.Messages.Any(m => m.Kind == "error" && m.Text.StartsWith("Неудалось создать клиента")));
            Assert.Null(T.Operations.TryGetClientByPhone(T.Credentials, "71112223355"));
        }

        [Fact]
        public void OrderEditButtons()
        {
            var order = T.CreateOrder();
            T.OpenOrder(order.Id);
            T.PressButton("Добавить рандомное блюдо");
            // The dish is added asynchronously, so the test polls the order's shown text for the
            // dish name.
            WaitFor(() => T.ShowOrder(order.Id).Contains("Манго Шейк"));
            T.PressButton("Добавить гостя", 3);
            var client = T.Operations.TryGetClientByPhone(T.Credentials, "70000000000");
            // The guest button on the edit screen attaches the client with this phone, whose id is
            // awaited among the order's customers.
            WaitFor(() => ((Resto.Front.Api.Stand.Entities.Order)T.GetOrder(order.Id)).CustomerIds.Contains(client.Id));
            T.PressButton("Добавить рандомный параметр");
            WaitFor(() => T.Operations.TryGetOrderExternalDataByKey(order, "key") != null);
            T.PressButton("Посмотреть рандомный параметр");
            Assert.Contains(T.Messages, m => m.PluginName == "Тестовый плагин"
                && m.Text == T.Operations.TryGetOrderExternalDataByKey(order, "key"));
        }

        [Fact]
        public void KitchenStatusStepsOnClosedOrder()
        {
            var order = T.CreateOrder();
            T.AddProduct(order.Id, "1003");
            T.CloseOrder(order.Id);
            // Closing an order with product 1003 must walk its kitchen status through all seven
            // listed states in exactly this order.
            Assert.Equal("Idle Processing1 Processing2 Processing3 Processing4 Processed Served",
                string.Join(" ", T.KitchenStatusChanges.Where(c => c.OrderId == order.Id).Select(c => c.Status)));
        }

        [Fact]
        public void DeliveryAndCafeSessionLogLines()
        {
            T.AddDeliveryOrder("71234567890", "1002");
            Assert.True(Logged("Info", "DeliveryOrderChanged"));
            // A session is opened only when none is open, since closing needs an open one.
            if (!T.IsCafeSessionOpen) T.OpenCafeSession();
            T.CloseCafeSession();
            Assert.True(Logged("Info", "CafeSessionClosing"));
        }

        [Fact]
        public void ExampleWorkerTicks()
        {
            // A 20 ms interval lets the worker tick well within WaitFor's five seconds, and the
            // using block disposes it when the wait ends.
            using (new ExampleWorker(TimeSpan.FromMilliseconds(20)))
                WaitFor(() => Logged("Info", "Worker is worked!"));
        }

        [Fact]
        public void TestPaymentProcessorCalledDirectly()
        {
            // Resolved from the plug-in's own container because the terminal refuses its
            // registration and never calls it.
            var processor = global::Plugin.Test.PluginContext.Container.Resolve<TestPaymentProcessor>();
            var order = T.CreateOrder();
            // Guid.Empty and an empty data context are enough here, since only the logged calls
            // are checked afterwards.
            Assert.False(processor.CanPaySilently(10, order.Id, Guid.Empty, new PaymentDataContext()));
            processor.Pay(10, order, null, Guid.NewGuid(), T.PointOfSale, T.Cashier, T.Operations, T.ReceiptPrinter, T.ViewManager, new PaymentDataContext());
            Assert.True(Logged("Info", "Call \"CanPaySilently\"") && Logged("Info", "Call \"Pay\""));
        }
    }
}
