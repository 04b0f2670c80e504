/*
 * Tests PosClient and PaymentClient against the host's zendenix/ route with settings from
 * Settings, whose API key can be replaced to check that a request is refused. The POS test adds
 * cash desks until the host allows no more, which happens at three including the one it already
 * knows. The payment tests create an operation and pay it by fetching its QrKey. They then check,
 * return or cancel it, or receive the pay notice over the web socket named in the creation
 * response.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using Clients.ZendeNix.Enums;
using Clients.ZendeNix.Models;
using Clients.ZendeNix.Payment;
using Clients.ZendeNix.Pos;
using Services;
using Xunit;

namespace Enterprise.Tests.Clients
{
    public class ZendeNixClientTests
    {
        /// <summary>
        /// Only the API key can be varied, so a client with a wrong key can be built next to a
        /// working one.
        /// </summary>
        private static Settings Settings(ServicesHost host, string apiKey = "zendenix-api-key") => new Settings
        {
            Server = new System.Uri(host.BaseUrl + "zendenix/"), ApiKey = apiKey, UserToken = "zendenix-user-token",
            PayLifetimeInSecond = 60, PosKey = "zendenix-pos-key"
        };

        [Fact]
        public void PosListAndCreateUpToTheLimit()
        {
            using var host = ServicesHost.Start();
            var pos = new PosClient(Serilog.Core.Logger.None, Settings(host));

            Assert.Equal("zendenix-pos-key", pos.GetPosList().Single().PosKey);
            Assert.Equal(ResponseCode.Ok, pos.CreatePos("Касса 2").Code);
            Assert.Equal(ResponseCode.Ok, pos.CreatePos("Касса 3").Code);
            // The list starts with one POS and two more were added, so a fourth is refused and the
            // count stays at 3.
            Assert.Equal(ResponseCodeError.PosCreationLimitExceeded, pos.CreatePos("Касса 4").CodeError);
            Assert.Equal(3, pos.GetPosList().Count);
            Assert.Empty(new PosClient(Serilog.Core.Logger.None, Settings(host, "wrong")).GetPosList());
        }

        [Fact]
        public void GuestPaysOperationThenItIsReturnedOnce()
        {
            using var host = ServicesHost.Start();
            var payment = new PaymentClient(Serilog.Core.Logger.None, Settings(host));
            var items = new List<OrderItem> { new OrderItem { Title = "Чай", Amount = 1, Price = 15 } };

            var created = payment.Create(15, items);
            // Before payment the check result is null, not false; false is what a canceled
            // operation reports further down.
            Assert.Null(payment.CheckPayment(created.SaleToken).Result);

            new WebClient().DownloadString(created.QrKey);
            var paid = payment.CheckPayment(created.SaleToken);
            Assert.True(paid.Result);
            Assert.Equal(15, paid.DataPay.TotalCost);

            Assert.Equal(ResponseCode.Ok, payment.Return(created.SaleToken).Code);
            Assert.Equal(ResponseCodeError.OperationInReturnStatus, payment.Return(created.SaleToken).CodeError);
            Assert.Equal(ResponseCodeError.OperationNotFound, payment.Return("unknown").CodeError);

            var canceled = payment.Create(20, items);
            // Cancel takes no token, and afterwards the operation created just before it checks as
            // false.
            Assert.Equal(ResponseCode.Ok, payment.Cancel().Code);
            Assert.False(payment.CheckPayment(canceled.SaleToken).Result);
        }

        [Fact]
        public void PayCallbackArrivesWhenTheGuestPays()
        {
            using var host = ServicesHost.Start();
            var payment = new PaymentClient(Serilog.Core.Logger.None, Settings(host));
            var created = payment.Create(25, new List<OrderItem> { new OrderItem { Title = "Чай", Amount = 1, Price = 25 } });
            using var arrived = new BlockingCollection<OnPayCallbackResponce>();

            payment.SubscribeOnPayCallback(created.DataSocket.WebSocketServer, created.SaleToken, arrived.Add);
            // The pause gives the socket subscription time to be in place before the payment sends
            // its notice.
            Thread.Sleep(1000);
            new WebClient().DownloadString(created.QrKey);

            // Waits up to 10 seconds for the callback to put the notice into the collection.
            Assert.True(arrived.TryTake(out var notice, 10000));
            Assert.True(notice.Result);
            Assert.Equal(25, notice.DataPay.TotalCost);
        }
    }
}
