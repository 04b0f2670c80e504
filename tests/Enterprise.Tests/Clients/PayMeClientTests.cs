/*
 * Takes one ReceiptClient receipt through created, SMS invoice sent, paid and canceled on the
 * host's payme route. Fetching the link from config.GetPayLink pays the receipt, after which
 * CheckReceipt reports Paid. A second cancel and a client with the wrong cash register password
 * both come back with Data.Error set instead of throwing.
 */
using System.Net;
using Clients.PayMe.Clients;
using Clients.PayMe.Enums;
using Clients.PayMe.Extensions;
using Clients.PayMe.Models;
using Services;
using Xunit;

namespace Enterprise.Tests.Clients
{
    public class PayMeClientTests
    {
        [Fact]
        public void ReceiptSentPaidByGuestThenCanceled()
        {
            using var host = ServicesHost.Start();
            var config = new PayMeConfig { Server = host.BaseUrl + "payme", CashRegisterId = "payme-cash-register", CashRegisterPassword = "payme-password" };
            var client = new ReceiptClient(config, Serilog.Core.Logger.None);

            var receipt = client.CreateReceipt("order-1", 12.5m, null).Data.Result.Receipt;
            Assert.Equal(ReceiptState.Created, receipt.State);
            Assert.True(client.SendSmsInvoice(receipt.Id, "998901234567").Data.Result.Success);
            // Sending the SMS invoice leaves the receipt in Created until it is paid.
            Assert.Equal(ReceiptState.Created, client.CheckReceipt(receipt.Id).Data.Result.State);

            new WebClient().DownloadString(config.GetPayLink(receipt.Id));
            Assert.Equal(ReceiptState.Paid, client.CheckReceipt(receipt.Id).Data.Result.State);

            Assert.Equal(ReceiptState.Canceled, client.CancelReceipt(receipt.Id).Data.Result.Receipt.State);
            Assert.Equal(ReceiptState.Canceled, client.GetReceipt(receipt.Id).Data.Result.Receipt.State);
            Assert.NotNull(client.CancelReceipt(receipt.Id).Data.Error);

            config.CashRegisterPassword = "wrong";
            Assert.NotNull(new ReceiptClient(config, Serilog.Core.Logger.None).CheckReceipt(receipt.Id).Data.Error);
        }
    }
}
