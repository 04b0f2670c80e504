/*
 * Drives MerchantClient through one invoice's whole life on the host's click/ route: created and
 * waiting, paid through its pay link, fiscalized, then reversed. The steps must run in this order,
 * since each assertion reads the status that the previous call left on the host. The last check
 * shows that a client signing with a wrong secret key cannot create an invoice.
 */
using System.Collections.Generic;
using System.Net;
using Clients.Click.Clients;
using Clients.Click.Enums;
using Clients.Click.Models;
using Services;
using Xunit;

namespace Enterprise.Tests.Clients
{
    public class ClickClientTests
    {
        [Fact]
        public void InvoicePaidByGuestIsFiscalizedThenReversed()
        {
            using var host = ServicesHost.Start();
            var config = new ClickConfig { Server = host.BaseUrl + "click/", ServiceId = 101, MerchantId = 201, MerchantUserId = 301, SecretKey = "click-secret-key" };
            var client = new MerchantClient(config, Serilog.Core.Logger.None, null);

            Assert.True(client.CreateInvoice("998901234567", 25.5m, "payment-1"));
            Assert.Equal(PaymentStatus.Waiting, client.GetPaymentStatus("payment-1").PaymentStatus);
            Assert.Null(client.GetPaymentStatus("payment-2"));

            // Requesting the pay link marks the invoice paid on the host, so the next status read
            // sees Confirmed.
            new WebClient().DownloadString(client.GetPayLink(25.5m, "payment-1"));
            var paid = client.GetPaymentStatus("payment-1");
            Assert.Equal(PaymentStatus.Confirmed, paid.PaymentStatus);

            // The fiscal sums are 2550 for the 25.5 invoice, that is 25.5 × 100.
            var fiscal = new FiscalRequest { PaymentId = paid.PaymentId, Cash = 2550, Items = new List<FiscalItem> { new FiscalItem { Name = "Чай", Price = 2550, Amount = 1 } } };
            Assert.True(client.PaymentFiscalization(fiscal));
            Assert.True(client.PaymentReversal(paid.PaymentId));
            Assert.False(client.PaymentReversal(paid.PaymentId));
            Assert.Equal(PaymentStatus.Reversed, client.GetPaymentStatus("payment-1").PaymentStatus);

            // The config object is changed in place, so the new client built from it uses the
            // wrong key.
            config.SecretKey = "wrong";
            Assert.False(new MerchantClient(config, Serilog.Core.Logger.None, null).CreateInvoice("998901234567", 1, "payment-3"));
        }
    }
}
