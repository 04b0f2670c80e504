/*
 * Runs the ZendeNix payment plug-in against the in-memory terminal and an in-process services
 * host, calling its payment processor and settings models directly as the terminal would. The
 * constructor writes the run settings beside the plug-in assembly and the register key into the
 * terminal's configs folder, then resets the plug-in context. Dispose deletes the settings file
 * and stops the host. Payment state travels between calls as JSON of ZendeNixPaymentDataContext
 * inside a PaymentDataContext, built here by Paid or read back after CollectData. Work finished
 * off the test thread is awaited by WaitFor's polling.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Clients.ZendeNix.Enums;
using Clients.ZendeNix.Models;
using Newtonsoft.Json;
using Plugin.ZendeNix;
using Plugin.ZendeNix.App.Helpers;
using Plugin.ZendeNix.App.Models;
using Plugin.ZendeNix.App.Processors;
using Plugin.ZendeNix.App.Wpf.Models;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.Stand;
using Services;
using Xunit;

namespace Enterprise.Tests.PluginZendeNix
{
    /// <summary>
    /// The ZendeNix plug-in in the in-memory terminal, with the services stand-in in-process. The
    /// processor is called as the terminal calls it, since its registration is refused.
    /// </summary>
    public sealed class ZendeNixPluginTests : IDisposable
    {
        /// <summary>
        /// Passed as the payment type id to every processor call in these tests.
        /// </summary>
        private static readonly Guid ZendeNixTypeId = new Guid("e0000000-0000-0000-0000-000000000005");
        private readonly Terminal _terminal = Terminal.Start();
        private readonly ServicesHost _services = ServicesHost.Start();
        /// <summary>
        /// The run settings file sits in the folder of the plug-in's assembly and is deleted again
        /// in Dispose.
        /// </summary>
        private readonly string _config = Path.Combine(Path.GetDirectoryName(typeof(FpsPlugin).Assembly.Location), "config.json");
        /// <summary>
        /// xUnit creates a fresh class instance per test, so each test gets its own processor along
        /// with its own terminal and services host.
        /// </summary>
        private readonly ZendeNixPaymentProcessor _processor = new ZendeNixPaymentProcessor();

        public ZendeNixPluginTests()
        {
            // The run settings beside the plug-in, and the register chosen earlier in the settings dialog.
            File.WriteAllText(_config, $"{{\"fps_server\":\"{_services.BaseUrl}zendenix/\",\"fps_api_key\":\"zendenix-api-key\",\"fps_user_token\":\"zendenix-user-token\"}}");
            // The register key file that the settings tests compare against, select from and
            // overwrite.
            File.WriteAllText(Path.Combine(_terminal.ConfigsDirectory, "pos_fps.key"), "zendenix-pos-key");
            // Called only after both files exist, so PluginContext's clients are built from this
            // test's settings and services address.
            PluginContext.ResetModule();
        }

        public void Dispose()
        {
            File.Delete(_config);
            _services.Dispose();
        }

        [Fact]
        public void StartsInTheTerminalAndStops()
        {
            var plugin = new FpsPlugin();
            // The start line is logged as soon as the plug-in is constructed, so no other call is
            // needed before checking it.
            Assert.Contains(_terminal.LogLines, line => line.Message.StartsWith("Started. MachineToken"));

            plugin.Dispose();
            Assert.Empty(_terminal.PluginMenuButtons);
            // Disposal must remove the settings menu button and leave the stop line as the last
            // log line.
            Assert.Equal("Plugin stopped.", _terminal.LogLines.Last().Message);
        }

        [Fact]
        public void StartUpDiagnosticsFindTheZendeNixPaymentType()
        {
            // The start-up diagnostics report at Info level that the payment type was found.
            using (new FpsPlugin())
                Assert.Contains(_terminal.LogLines, line => line.Level == "Info" && line.Message.StartsWith("Тип оплаты ZendeNix найден"));
        }

        [Fact]
        public void RegisterSettingsButtonIsAdded()
        {
            using (new FpsPlugin())
                Assert.Equal(new[] { "ZendeNix: настройки кассы" }, _terminal.PluginMenuButtons);
        }

        [Fact]
        public void CollectDataStoresThePaymentContextAndRefusesAnOrderWithNothingLeftToPay()
        {
            var order = _terminal.CreateOrder();
            _terminal.AddProduct(order.Id, "1003");
            var context = new PaymentDataContext();

            // An order with a product has something left to pay, so collecting succeeds and stores
            // a context that is neither paid nor offline.
            Collect(order.Id, context);
            var stored = JsonConvert.DeserializeObject<ZendeNixPaymentDataContext>(context.GetCustomData());
            Assert.False(stored.IsPaid || stored.IsOffline);

            // A fresh empty order has nothing left to pay and must be refused with
            // PaymentActionFailedException.
            Assert.Throws<PaymentActionFailedException>(() => Collect(_terminal.CreateOrder().Id, new PaymentDataContext()));
        }

        [Fact]
        public void ReturnPaymentRefundsThroughTheService()
        {
            // The sale is paid at the service before the refund, by fetching its QR link as a
            // guest's phone would.
            var saleToken = PaidByGuest(450m);

            Return(Paid(saleToken));
            // The refund is checked at the service itself, not only through ReturnPayment
            // finishing without an exception.
            Assert.Equal(3, PluginContext.PaymentClient.CheckPayment(saleToken).Status);

            // Already refunded, and unknown to the service: both count as done.
            Return(Paid(saleToken));
            Return(Paid("unknown-token"));

            // Any other refusal fails the refund, and so does missing payment data.
            var unpaid = PluginContext.PaymentClient.Create(100m, new List<OrderItem>()).SaleToken;
            // A created but never paid sale is refused by the service, and the processor turns
            // that refusal into a failure.
            Assert.Throws<PaymentActionFailedException>(() => Return(Paid(unpaid)));
            // An empty context carries no stored payment state to refund from.
            Assert.Throws<PaymentActionFailedException>(() => Return(new PaymentDataContext()));
        }

        [Fact]
        public void PaysSilentlyOnlyWhenPaidAndKeepsTheStateForRollback()
        {
            var unpaid = new PaymentDataContext();
            unpaid.SetCustomData(JsonConvert.SerializeObject(new ZendeNixPaymentDataContext()));
            // The order id is null in both calls here, and only the stored state differs between
            // them, so the paid flag alone decides the answer.
            Assert.False(_processor.CanPaySilently(450m, null, ZendeNixTypeId, unpaid));

            var paid = Paid("token");
            Assert.True(_processor.CanPaySilently(450m, null, ZendeNixTypeId, paid));
            _processor.PaySilently(450m, Guid.NewGuid(), ZendeNixTypeId, Guid.NewGuid(), _terminal.PointOfSale, _terminal.Cashier, _terminal.ReceiptPrinter, paid);
            // Paying silently copies the stored state into the rollback data, so a rollback sees
            // the same paid sale.
            Assert.Equal(paid.CustomData, paid.RollbackData);
        }

        [Fact]
        public void SettingsListRegistersAndCreatesOne()
        {
            var model = new SettingPosModel(_terminal.ViewManager, Serilog.Log.Logger, PluginContext.PosClient);
            // Run loads the registers from the service and selects the one whose key the
            // constructor wrote.
            model.Run();
            Assert.Equal("zendenix-pos-key", model.PosList[model.SelectedPos].PosKey);

            model.NameNewPos = "Касса 2";
            // The queued number answers the PIN dialog that creating a register opens.
            _terminal.EnqueueAnswer(1111);
            model.CreatePos();

            // Read from the service: the dialog's own list refresh goes through the WPF dispatcher, which Mono lacks.
            WaitFor(() => PluginContext.PosClient.GetPosList().Any(pos => pos.PosName == "Касса 2"));
        }

        [Fact]
        public void SettingsWindowIsRestoredWhenCreatingOrSavingARegisterFails()
        {
            // Each true toggles the window: minimized for the PIN dialog, restored after it.
            var states = new List<bool>();
            // States are recorded under a lock because the model publishes them from another
            // thread.
            using (RxWindowStatus.ChangeStateSubject.Subscribe(state => { lock (states) states.Add(state); }))
            {
                var model = new SettingPosModel(_terminal.ViewManager, Serilog.Log.Logger, PluginContext.PosClient);
                model.Run();
                model.NameNewPos = "Касса 3";
                model.CreatePos(); // no answer: the PIN dialog is cancelled
                // Even a cancelled PIN dialog minimises and then restores the window, giving two
                // states.
                WaitFor(() => { lock (states) return states.Count == 2; });

                // The key file cannot be written.
                var keyFile = Path.Combine(_terminal.ConfigsDirectory, "pos_fps.key");
                File.Delete(keyFile);
                // A directory with the key file's name makes writing the key fail.
                Directory.CreateDirectory(keyFile);
                _terminal.EnqueueAnswer(1111);
                model.SavePosKey();
                // Saving toggles the window twice more despite the failure, and the failure is
                // reported to the cashier as a message.
                WaitFor(() => { lock (states) return states.Count == 4; });
                Assert.All(states, Assert.True);
                Assert.Contains(_terminal.Messages, message => message.Text == "При сохранении настроек кассы произошел сбой");
            }
        }

        [Fact]
        public void SavedRegisterKeyReachesThePaymentClientAndIsReadWithoutConfig()
        {
            var key = PluginContext.PosClient.CreatePos("Касса 2").PosKey;
            var model = new SettingPosModel(_terminal.ViewManager, Serilog.Log.Logger, PluginContext.PosClient);
            model.Run();
            // The register is selected by its index in the dialog's list, so the list's order does
            // not matter.
            model.SelectedPos = model.PosList.IndexOf(model.PosList.Single(pos => pos.PosKey == key));

            _terminal.EnqueueAnswer(1111);
            model.SavePosKey();
            WaitFor(() => _terminal.Messages.Any(message => message.Text == "Настройки кассы сохранены"));
            Assert.Equal(key, PluginContext.PaymentClient.Settings.PosKey);
            // The saved key reaches the payment client at once, and the service accepts a sale
            // created with it.
            Assert.Equal(ResponseCode.Ok, PluginContext.PaymentClient.Create(100m, new List<OrderItem>()).Code);

            File.Delete(_config);
            PluginContext.ResetModule();
            // With config.json gone and the context reset, the key must still come from the saved
            // key file.
            Assert.Equal(key, PluginContext.ZendeNixConfig.PosKey);
        }

        [Fact]
        public void WaitPaymentCreatesThePaymentAndPollsIt()
        {
            // Confirming (OnPaymentCompleted) calls Dispatcher.Invoke(Action), which Mono's WindowsBase lacks: built, not run.
            using (new FpsPlugin())
            {
                var order = _terminal.AddProduct(_terminal.CreateOrder().Id, "1003");
                var model = new WaitPaymentPopupModel(order, 450m, _terminal.PointOfSale, _terminal.Operations, _terminal.ViewManager, null, null, null);
                // Construction alone creates the payment at the service, as IsCreated shows.
                Assert.True(model.IsCreated);
                // Under Mono the OS version is the kernel's: below 6.2 the model leaves the check to the cashier's button.
                var version = Environment.OSVersion.Version;
                // Version 6.2 is the threshold: below it the popup text leaves the check to the
                // cashier, otherwise the automatic check runs and logs that confirming failed.
                if (version.Major < 6 || (version.Major == 6 && version.Minor < 2))
                    Assert.StartsWith("Автоматическая проверка платежа недоступна", model.PopupText);
                else
                    WaitFor(() => _terminal.LogLines.Any(line => line.Message.StartsWith("Автоматически подтвердить оплату не удалось")));
                // The popup is closed before the using block disposes the plug-in.
                model.OnClose();
            }
        }

        private string PaidByGuest(decimal sum)
        {
            // An empty item list is enough for the service to create a sale of this sum.
            var created = PluginContext.PaymentClient.Create(sum, new List<OrderItem>());
            using (var phone = new WebClient())
                phone.DownloadString(created.QrKey);
            return created.SaleToken;
        }

        private static PaymentDataContext Paid(string saleToken)
        {
            var context = new PaymentDataContext();
            // Only IsPaid and SaleToken are set, serialised the same way the processor stores its
            // own state.
            context.SetCustomData(JsonConvert.SerializeObject(new ZendeNixPaymentDataContext { IsPaid = true, SaleToken = saleToken }));
            return context;
        }

        private void Collect(Guid orderId, PaymentDataContext context) =>
            _processor.CollectData(orderId, ZendeNixTypeId, _terminal.Cashier, _terminal.ReceiptPrinter, _terminal.ViewManager, context);

        private void Return(PaymentDataContext context) =>
            _processor.ReturnPayment(450m, null, ZendeNixTypeId, Guid.NewGuid(), _terminal.PointOfSale, _terminal.Cashier, _terminal.ReceiptPrinter, _terminal.ViewManager, context);

        private static void WaitFor(Func<bool> condition)
        {
            // Polls up to 100 times at 100 ms, about ten seconds, then asserts once more so a
            // timeout fails the test.
            for (var i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition());
        }
    }
}
