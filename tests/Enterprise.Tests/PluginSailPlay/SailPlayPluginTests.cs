/*
 * Runs the SailPlay plug-in inside an in-memory terminal that talks to an in-process ServicesHost,
 * and checks its order flow end to end. The tests cover guest check-in, promo code and points, and
 * the marketing calculation with the discount and points lines it adds. They also cover sending
 * closed, storned and deleted orders to SailPlay and MTS, barcode scans, cheque sections, cart
 * building and purchase attributes. xUnit builds a new instance per test, so each test gets its
 * own terminal, host, config files and plug-in, and Dispose tears them down. Orders come from
 * NewOrder and CheckIn and are read again through Get after each change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using Clients.MtsPremium.Enum;
using Clients.SailPlay.Models;
using Clients.SailPlay.Params;
using Plugin.SailPlay;
using Plugin.SailPlay.App.Extensions;
using Plugin.SailPlay.App.Extensions.Order.Mts;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Models;
using Plugin.SailPlay.App.Processors;
using Plugin.SailPlay.App.Processors.SailPlay;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Stand;
using Services;
using Xunit;

namespace Enterprise.Tests.PluginSailPlay
{
    /// <summary>
    /// The SailPlay plug-in in the in-memory terminal, with the services stand-in in-process. Under Mono
    /// every text the plug-in shows comes from a WPF dictionary (CultureHelper) and every window goes
    /// through a WPF ViewSession, so each test covers what runs before that point.
    /// </summary>
    public sealed class SailPlayPluginTests : IDisposable
    {
        /// <summary>
        /// The guest the assertions below expect to start each test with 500 confirmed points.
        /// </summary>
        private const string Guest = "79000000001";
        /// <summary>
        /// The last segment of this link is the GUID that the scan test expects as the premium
        /// client id.
        /// </summary>
        private const string PremiumLink = "https://premium.example/link/3f2a1b40-0000-4000-8000-000000000001";
        private readonly Terminal _terminal = Terminal.Start();
        private readonly ServicesHost _services = ServicesHost.Start();
        /// <summary>
        /// Written next to the plug-in's assembly, not in the terminal's configs directory, so
        /// Dispose deletes it by hand.
        /// </summary>
        private readonly string _norvimex = Path.Combine(Path.GetDirectoryName(typeof(EntryPoint).Assembly.Location), "norvimex_config.json");
        private readonly EntryPoint _plugin;

        public SailPlayPluginTests()
        {
            // The run settings, pointed at this stand-in's port.
            var url = _services.BaseUrl;
            // Both XML configs and the JSON file carry the host's base URL, so each client of the
            // plug-in reaches this host.
            File.WriteAllText(Path.Combine(_terminal.ConfigsDirectory, "sail_play_plugin_config.xml"),
                $"<PluginConfig><EnabledBonusWriteOff>true</EnabledBonusWriteOff><SailPlayServer>{url}sailplay/</SailPlayServer><StoreDepartmentKey>10021002</StoreDepartmentKey><StoreDepartmentId>1002</StoreDepartmentId><PinCode>1234</PinCode></PluginConfig>");
            File.WriteAllText(Path.Combine(_terminal.ConfigsDirectory, "mts_config.xml"),
                $"<MtsConfig><Server>{url}mts/</Server><AuthorizationToken>mts-token</AuthorizationToken><LocationId>mts-location-1</LocationId></MtsConfig>");
            File.WriteAllText(_norvimex, $"{{\"AccessToken\":\"bravenia-access-token\",\"ApiUrl\":\"{url}bravenia/\"}}");
            // The module is reset after the files are written, so the new plug-in instance reads
            // these settings rather than an earlier test's.
            PluginContext.ResetModule();
            _plugin = new EntryPoint();
        }

        public void Dispose()
        {
            // The plug-in is disposed first, then its file is deleted, then the host it talks to
            // is stopped.
            _plugin.Dispose();
            File.Delete(_norvimex);
            _services.Dispose();
        }

        private IOrder NewOrder(params string[] products)
        {
            var order = _terminal.CreateOrder();
            foreach (var product in products)
                _terminal.AddProduct(order.Id, product);
            // Fetched from the terminal again so the returned order includes the products just
            // added.
            return Get(order.Id);
        }

        private IOrder Get(Guid id) => _terminal.Operations.GetOrderById(id);

        // Without the history, so the client's cache is not used.
        private static UserData Guests(string phone) =>
            PluginContext.UserClient.GetUserInfo(new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, phone), 0).Data;

        // The check-in a scanned phone makes (BarcodeScannedHelper.OnPhoneCheckInScanned, which also
        // shows a window and so can't run under Mono).
        private IOrder CheckIn(IOrder order) => order.SetCheckinData(CheckinData.Parse(Guests(Guest)), _terminal.Operations);

        // An operation service whose remoting link is lost: every call throws.
        private sealed class LostService : RealProxy
        {
            /// <summary>
            /// Proxies IOperationService, so each call made on the transparent proxy arrives at
            /// Invoke.
            /// </summary>
            public LostService() : base(typeof(Resto.Front.Api.IOperationService)) { }
            /// <summary>
            /// Every call is answered with a RemotingException, which the caller then receives as
            /// thrown.
            /// </summary>
            public override IMessage Invoke(IMessage msg) => new ReturnMessage(new RemotingException(), (IMethodCallMessage)msg);
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polls up to 100 times 100 ms apart, about ten seconds, and returns quietly on
            // timeout; the assertion that follows fails if the condition never came true.
            for (var i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(100);
        }

        [Fact]
        public void StartsInTheTerminalAndStops()
        {
            Assert.Contains(_terminal.LogLines, line => line.Message == "Starting...");
            Assert.Contains(_terminal.LogLines, line => line.Message == "\"SailPlayPaymentProcessor\" was not registered.");
            Assert.Contains(_terminal.LogLines, line => line.Message == "\"SailPlayDiscountPaymentProcessor\" was not registered.");

            _plugin.Dispose();
            Assert.Equal("Stoping...", _terminal.LogLines.Last().Message);
            // The cafe-session handler logs nothing after Dispose, so the plug-in no longer reacts
            // to that event.
            _terminal.OpenCafeSession();
            Assert.DoesNotContain(_terminal.LogLines, line => line.Message == "Cafe Session Opening.");
        }

        [Fact]
        public void OnTheWayToPaymentTheCalcRunsAndDiscountAndPointsLinesAreAdded()
        {
            // PROMO10 and 20 points are stored on the order before the payment screen runs the
            // calculation.
            var order = CheckIn(NewOrder("1001", "1002")).SetPromocodeData("PROMO10", _terminal.Operations);
            order.SetPointsData(20, _terminal.Operations);

            // Its last step, ViewSession.Close(), needs WPF under Mono.
            Record.Exception(() => _terminal.OpenPaymentScreen(order.Id));

            order = Get(order.Id);
            Assert.Equal(global::Clients.SailPlay.Enums.ResponceStatus.Ok, order.GetMarketingActionCalcData().Status);
            // The discount line is 10 % of the order's 430, i.e. 43; the points line carries the
            // 20 points set above.
            Assert.Equal(43m, order.Payments.Single(item => item.Type.Name == "SailPlayDiscount").Sum);
            Assert.Equal(20m, order.Payments.Single(item => item.Type.Name == "SailPlay").Sum);
        }

        [Fact]
        public void DiscountAndPointsLinesGoThroughThePluginsServiceWhenTheGivenOneIsLost()
        {
            var order = CheckIn(NewOrder("1001", "1002")).SetPromocodeData("PROMO10", _terminal.Operations);
            order.SetPointsData(20, _terminal.Operations);
            // The calculation is run directly here, since no payment screen is opened.
            order.MarketingActionCalc(_terminal.Operations);

            // Every call on the service passed in throws, yet both lines still appear on the
            // order.
            order.AddSailPlayDiscount((Resto.Front.Api.IOperationService)new LostService().GetTransparentProxy());

            order = Get(order.Id);
            Assert.Equal(43m, order.Payments.Single(item => item.Type.Name == "SailPlayDiscount").Sum);
            Assert.Equal(20m, order.Payments.Single(item => item.Type.Name == "SailPlay").Sum);
        }

        [Fact]
        public void ClosedOrderIsSentToSailPlayWithGuestPromocodeAndPointsAndToMts()
        {
            var order = CheckIn(NewOrder("1001", "1002")).SetPromocodeData("PROMO10", _terminal.Operations);
            order.SetPointsData(20, _terminal.Operations);
            order.SetPremiumClientId(new Guid("3f2a1b40-0000-4000-8000-000000000001"), _terminal.Operations);
            Record.Exception(() => _terminal.OpenPaymentScreen(order.Id));

            _terminal.CloseOrder(order.Id);
            // Sending happens after the close, so the MTS flag is polled.
            WaitFor(() => Get(order.Id).IsSendedToMts());

            // The guest's 500 points: 430 less the promo code's 10 % is 387; 20 points spent, 5 % of
            // the rest (18) earned.
            Assert.Equal(500 - 20 + 18, Guests(Guest).Points.Confirmed);
            // The host's MTS history, read with the bearer token from mts_config.xml, must contain
            // that file's location id.
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.Authorization] = "Bearer mts-token";
                Assert.Contains("mts-location-1", client.DownloadString($"{_services.BaseUrl}mts/history/{order.Id}"));
            }
        }

        [Fact]
        public void StornedOrdersPurchaseIsDeleted()
        {
            var order = CheckIn(NewOrder("1001"));
            _terminal.CloseOrder(order.Id);
            WaitFor(() => Get(order.Id).IsSendedToSailPlay());
            // Closing an order of one 1001 earns the guest 12 points on top of 500.
            Assert.Equal(500 + 12, Guests(Guest).Points.Confirmed);

            _terminal.StornoOrder(order.Id);
            // The storno deletes the purchase, taking the points back to 500.
            WaitFor(() => Guests(Guest).Points.Confirmed == 500);
            Assert.Equal(500, Guests(Guest).Points.Confirmed);
        }

        [Fact]
        public void BraveNiaDeliveryIsSentOnCloseWithItsCheckinId()
        {
            // A delivery order from source "EVO" with a given id; its calc id, 700001 here, is set
            // on the order after creation, so it is polled.
            var order = _terminal.AddDeliveryOrder(Guest, new[] { "1001" }, "EVO", new Guid("9c1e8b30-0000-4000-8000-000000000001"));
            WaitFor(() => Get(order.Id).GetCalcIdData() == 700001);
            Assert.Equal(700001UL, Get(order.Id).GetCalcIdData());

            _terminal.CloseOrder(order.Id);
            WaitFor(() => Get(order.Id).IsSendedToSailPlay());

            // The calc's 300 earn the calc's guest 5 %.
            Assert.Equal(500 + 15, Guests(Guest).Points.Confirmed);
        }

        [Fact]
        public void DeletingABraveNiaDeliveryDeletesItsPurchaseAndIsRefusedWithoutSailPlay()
        {
            var order = _terminal.AddDeliveryOrder(Guest, new[] { "1001" }, "EVO");
            // The stand-in deletes only open orders, so the purchase the close would send is sent here.
            Get(order.Id).SendToSailPlay(700001, Guest);
            Assert.Equal(500 + 15, Guests(Guest).Points.Confirmed);

            // Deletion succeeds, and the 15 points earned go back.
            Assert.True(_terminal.DeleteOrder(order.Id));
            Assert.Equal(500, Guests(Guest).Points.Confirmed);

            order = _terminal.AddDeliveryOrder(Guest, new[] { "1001" }, "EVO");
            // With the host stopped, SailPlay cannot be reached while the second delivery is being
            // deleted.
            _services.Dispose();
            // The client retries 25 times 25 s apart; the waits are skipped. The refusal's popup
            // text needs WPF under Mono, so the refusal reaches here as that error.
            Polly.Utilities.SystemClock.Sleep = (time, token) => { };
            try { Record.Exception(() => _terminal.DeleteOrder(order.Id)); }
            finally { Polly.Utilities.SystemClock.Reset(); }
            // The order stays New, so the deletion was refused.
            Assert.Equal(OrderStatus.New, Get(order.Id).Status);
        }

        [Fact]
        public void ScannedBonusLinkSetsTheMtsStatusAndCard()
        {
            var order = NewOrder("1001");

            // It ends with a toast whose text needs WPF under Mono.
            Record.Exception(() => BarcodeScannedHelper.OnBarcodeScanned(PremiumLink, order, _terminal.Operations, null));

            order = Get(order.Id);
            // The scan sets the premium status to Success and stores the link's GUID as the
            // premium client id.
            Assert.Equal(PremiumStatus.Success, order.GetPremiumStatus());
            Assert.Equal(new Guid("3f2a1b40-0000-4000-8000-000000000001"), order.GetPremiumClientId());
        }

        [Fact]
        public void ScannedProductBarcodeIsNoPromocodeAndAsksNothing()
        {
            var order = NewOrder("1001");

            // A product barcode returns false, makes no promocode request and leaves no promo code
            // on the order.
            Assert.False(BarcodeScannedHelper.OnBarcodeScanned("4601234567893", order, _terminal.Operations, null));
            Assert.DoesNotContain(_terminal.LogLines, line => line.Message.Contains("promocodes"));
            Assert.Null(Get(order.Id).GetPromocodeData());
        }

        [Fact]
        public void MtsConfigFileHoldingNoConfigLoadsAsTheDefaults()
        {
            // What the serializer writes for a null config.
            File.WriteAllText(Path.Combine(_terminal.ConfigsDirectory, "mts_config.xml"),
                "<MtsConfig xsi:nil=\"true\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" />");
            // Reset again so the plug-in rereads the overwritten file; the nil element loads as
            // the default config with its default server.
            PluginContext.ResetModule();

            Assert.Equal("https://api.mts.ru", PluginContext.MtsConfig.Server);
        }

        [Fact]
        public void CafeSessionOpeningLogsTheDiagnostics()
        {
            _terminal.OpenCafeSession();

            Assert.Contains(_terminal.LogLines, line => line.Message == "Managed to get plugin account by pincode.");
            Assert.Contains(_terminal.LogLines, line => line.Message == "Managed to get the SailPlay bonus payment type.");
            Assert.Contains(_terminal.LogLines, line => line.Message == "I managed to get the SailPlay discount payment type.");
        }

        [Fact]
        public void PaymentProcessorsTakeTheLinesTheCodeAdds()
        {
            // A blank custom data (manual input) is refused with a text, which needs WPF under Mono.
            var context = new PaymentDataContext();
            // A random GUID string stands as the custom data.
            context.SetCustomData(Guid.NewGuid().ToString());
            var errors = _terminal.LogLines.Count(line => line.Level == "Error");

            new SailPlayPaymentProcessor().CollectData(Guid.Empty, Guid.Empty, null, null, null, context);
            new SailPlayDiscountPaymentProcessor().CollectData(Guid.Empty, Guid.Empty, null, null, null, context);
            // The Error count must be the same before and after: neither CollectData call logs an
            // error, even with empty ids and null services.
            Assert.Equal(errors, _terminal.LogLines.Count(line => line.Level == "Error"));
        }

        [Fact]
        public void ChequeGetsTheLoyaltySectionOnlyForACalculatedOrder()
        {
            var processor = new SailPlayChequeTaskProcessor();
            var order = CheckIn(NewOrder("1001"));

            // With no order id, and again before any calculation, no section is returned.
            Assert.Null(processor.BeforeDoCheckAction(new ChequeTask(), null, null, null));
            Assert.Null(processor.BeforeDoCheckAction(new ChequeTask { OrderId = order.Id }, null, null, null));
            order.MarketingActionCalc(_terminal.Operations);
            // The section's labels need WPF under Mono, so only the document itself is checked.
            Assert.Single(processor.BeforeDoCheckAction(new ChequeTask { OrderId = order.Id }, null, null, null).AfterCheque);
            // Looking up an order with no id must not log an entity-not-found error.
            Assert.DoesNotContain(_terminal.LogLines, line => line.Exception is Resto.Front.Api.Exceptions.EntityNotFoundException);
        }

        [Fact]
        public void OrderStateIsKeptInExternalDataAndWaitsOutTheOpenEditor()
        {
            var order = NewOrder("1001");
            _terminal.OpenOrder(order.Id);

            order.SetPromocodeData("PROMO10", _terminal.Operations);

            // Five retries while the editor holds the order, then through the editor itself.
            Assert.Equal(5, _terminal.LogLines.Count(line => line.Message.StartsWith("Set external data failed.")));
            // Whitespace is stripped before comparing, so only the stored JSON's content counts
            // and not its layout.
            Assert.Equal("{\"data\":\"PROMO10\"}", _terminal.Operations.TryGetOrderExternalDataByKey(Get(order.Id), "PromocodesData").Replace(" ", "").Replace("\n", "").Replace("\r", ""));
            Assert.Equal("PROMO10", Get(order.Id).GetPromocodeData());
        }

        [Fact]
        public void CartHasEveryProductAndModifierUnderItsParent()
        {
            var order = _terminal.CreateOrder();
            _terminal.AddProduct(order.Id, "1001");
            // 1003 is added with modifier 2001, which becomes a third cart entry.
            _terminal.AddProduct(order.Id, "1003", 1, "2001");

            var cart = Get(order.Id).Items.GetCart();

            // Keys are position numbers, and a modifier's ParentPositionNum finds its parent's
            // entry.
            Assert.Equal(3, cart.Count);
            var shake = cart.Values.Single(item => item.Sku == "d0000000-0000-0000-0000-000000000001");
            Assert.Equal(250m, shake.Price);
            var sauce = cart.Values.Single(item => item.Sku == "d0000000-0000-0000-0000-000000000006");
            Assert.True(sauce.IsModifier);
            Assert.Equal(50m, sauce.Price);
            Assert.Equal("d0000000-0000-0000-0000-000000000003", cart[sauce.ParentPositionNum.Value].Sku);
            // Each entry keeps its own price: 450 for the parent and 50 for the modifier.
            Assert.Equal(450m, cart[sauce.ParentPositionNum.Value].Price);
        }

        [Fact]
        public void PurchaseAttributesCarryTheGuestAndPremiumOnlyOnceTheAttributeIsAdded()
        {
            var order = CheckIn(NewOrder("1001"));
            order.SetPremiumStatus(PremiumStatus.Success, _terminal.Operations);
            var attributes = Get(order.Id).GetOrderAttributes();

            // BeforeTotalPoints is the checked-in guest's 500, and CashierId is the terminal's
            // cashier.
            Assert.Equal(500, attributes.BeforeTotalPoints);
            Assert.Equal(_terminal.Cashier.Id, attributes.CashierId);
            // At Success the Premium attribute is still null; only AttributeAdded sets it to
            // "true".
            Assert.Null(attributes.Premium);
            order.SetPremiumStatus(PremiumStatus.AttributeAdded, _terminal.Operations);
            Assert.Equal("true", Get(order.Id).GetOrderAttributes().Premium);
        }
    }
}
