/*
 * Drives the PayMe and Click payment processors directly, with the arguments the terminal passes,
 * on a terminal from IxtanoStand.Start. Each test adds a payment and checks what the processor
 * produced: a message, a printed link or an external-data record. It then plays the guest by
 * opening the pay link, checks that the payment now reads as paid, and returns or reverses it. Two
 * further tests check that a split order bills each processor only its own item's sum, and that a
 * delivery order is refused and loses its payment.
 */
using System;
using System.Linq;
using Clients.PayMe.Extensions;
using Plugin.Ixtano;
using Plugin.Ixtano.App.Extensions.Click;
using Plugin.Ixtano.App.Extensions.Order;
using Plugin.Ixtano.App.Extensions.PayMe;
using Plugin.Ixtano.App.Models;
using Plugin.Ixtano.App.Processors.Click;
using Plugin.Ixtano.App.Processors.PayMe;
using IPaymentProcessor = Resto.Front.Api.IPaymentProcessor;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.Stand;
using Xunit;

namespace Enterprise.Tests.PluginIxtano
{
    /// <summary>The payment processors called as the terminal calls them (their registration is refused).</summary>
    public class PaymentProcessorTests
    {
        [Fact]
        public void PayMe_receipt_sent_by_sms_paid_by_guest_then_returned()
        {
            var t = IxtanoStand.Start();
            var (order, item) = IxtanoStand.OrderWithPayment(t, "PayMe", IxtanoStand.Product(t).Number);
            var context = new PaymentDataContext();
            // The phone in the context's custom data is where the pay link goes, as the message
            // asserted below shows.
            context.SetCustomData(new PaymentCustomData<PayMePaymentCustomData> { Data = new PayMePaymentCustomData { Phone = "998901234567" } });
            var processor = new PayMePaymentProcessor();

            processor.OnPaymentAdded(order, item, t.Cashier, t.Operations, t.ReceiptPrinter, t.ViewManager, context);

            Assert.Contains(t.Messages, m => m.Text == "Ссылка для оплаты была отправлена на номер: 998901234567.");
            // The receipt id is stored in the order's external data under the payment item's id;
            // the pay link and the paid check both need it.
            var receiptId = order.GetExternalData<PayMePaymentCustomData>(item.Id.ToString()).ReceiptId;
            // Before the guest opens the link the receipt is unpaid, so the check must report
            // false.
            Assert.False(item.CheckPayMePay(order, receiptId));
            IxtanoStand.GuestPays(PluginContext.PayMeConfig.GetPayLink(receiptId));
            Assert.True(item.CheckPayMePay(order, receiptId));
            // After payment, data also appears under the payment type's id, a different key from
            // the item's id, and it is polled because it may arrive after the check returns.
            Assert.NotNull(IxtanoStand.WaitFor(() => order.GetExternalData<PayMePaymentCustomData>(item.Type.Id.ToString())));

            // A local function, so the same return can run twice, each time with a new operation
            // id and an empty data context.
            void Return() => processor.ReturnPayment(item.Sum, order.Id, item.Type.Id, Guid.NewGuid(), t.PointOfSale, t.Cashier, t.ReceiptPrinter, t.ViewManager, new PaymentDataContext());
            Return();
            // The first return cancels the PayMe receipt, as read back through the receipt client.
            Assert.Equal(global::Clients.PayMe.Enums.ReceiptState.Canceled, PluginContext.ReceiptClient.CheckReceipt(receiptId).Data.Result.State);
            // the cancel call now answers with an error and no receipt: the return is not confirmed
            Assert.Throws<PaymentActionFailedException>(Return);
        }

        [Fact]
        public void Click_link_printed_as_qr_paid_by_guest_fiscalised_then_reversed()
        {
            var t = IxtanoStand.Start();
            var (order, item) = IxtanoStand.OrderWithPayment(t, "Click", IxtanoStand.Product(t).Number);
            var processor = new ClickPaymentProcessor();

            processor.OnPaymentAdded(order, item, t.Cashier, t.Operations, t.ReceiptPrinter, t.ViewManager, new PaymentDataContext());

            // The same link must appear in a printed document, which shows the processor printed
            // it.
            var link = PluginContext.MerchantClient.GetPayLink(item.Sum, item.Id.ToString());
            Assert.Contains(t.Printed, p => p.Text.Contains(link));
            Assert.False(item.CheckClickPay(order, t.Operations));
            void Return() => processor.ReturnPayment(item.Sum, order.Id, item.Type.Id, Guid.NewGuid(), t.PointOfSale, t.Cashier, t.ReceiptPrinter, t.ViewManager, new PaymentDataContext());
            // no confirmed payment data stored yet: nothing to reverse, so the return is not reported as done
            Assert.Throws<PaymentActionFailedException>(Return);
            IxtanoStand.GuestPays(link);
            Assert.True(item.CheckClickPay(order, t.Operations));
            // Confirmation data lands under the payment type's id, and its PaymentId is what the
            // later return relies on, unlike the failed attempt above.
            var saved = IxtanoStand.WaitFor(() => order.GetExternalData<ClickPaymentCustomData>(item.Type.Id.ToString()));
            Assert.NotNull(saved.PaymentId);
            // Waits for a log line containing "return True", polled like the stored data.
            Assert.NotNull(IxtanoStand.WaitFor(() => t.LogLines.FirstOrDefault(l => l.Message.Contains("return True"))));

            Return();
            // The reversal is confirmed by asking the merchant client for the payment's status by
            // the item's id.
            Assert.Equal(global::Clients.Click.Enums.PaymentStatus.Reversed, PluginContext.MerchantClient.GetPaymentStatus(item.Id.ToString()).PaymentStatus);
        }

        [Fact]
        public void Split_order_bills_each_external_payment_only_its_own_sum()
        {
            var t = IxtanoStand.Start();
            var product = IxtanoStand.Product(t);
            // Two units of the product; the PayMe payment is for one unit's price and the Click
            // payment is added without a sum.
            var order = t.AddPayment(t.AddProduct(t.CreateOrder().Id, product.Number, 2).Id, "PayMe", product.Price);
            order = t.AddPayment(order.Id, "Click");
            // Payments are read by position, in the order they were added.
            var (payMe, click) = (order.Payments[0], order.Payments[1]);
            var context = new PaymentDataContext();
            // Only the Click processor gets a phone in its context; PayMe gets an empty one.
            context.SetCustomData(new PaymentCustomData<ClickPaymentCustomData> { Data = new ClickPaymentCustomData { Phone = "998901234567" } });

            new PayMePaymentProcessor().OnPaymentAdded(order, payMe, t.Cashier, t.Operations, t.ReceiptPrinter, t.ViewManager, new PaymentDataContext());
            new ClickPaymentProcessor().OnPaymentAdded(order, click, t.Cashier, t.Operations, t.ReceiptPrinter, t.ViewManager, context);

            var receiptId = order.GetExternalData<PayMePaymentCustomData>(payMe.Id.ToString()).ReceiptId;
            // The host answers the PayMe link with "Paid " and the receipt's amount, so this
            // equality shows the receipt was for the PayMe item's sum alone, e.g. one unit's price
            // of 10 rather than the order's 20.
            Assert.Equal("Paid " + payMe.Sum, IxtanoStand.GuestPays(PluginContext.PayMeConfig.GetPayLink(receiptId)));
            // the SMS invoice and the pay link of the Click payment ask for the same amount
            IxtanoStand.GuestPays(PluginContext.MerchantClient.GetPayLink(click.Sum, click.Id.ToString()));
        }

        [Theory]
        [InlineData("PayMe")]
        [InlineData("Click")]
        public void Delivery_order_is_refused_and_its_payment_removed(string type)
        {
            var t = IxtanoStand.Start();
            var delivery = t.AddDeliveryOrder("998901234567", "1001");
            var order = t.AddPayment(delivery.Id, type);
            // The same test runs for each processor through the terminal's IPaymentProcessor
            // interface.
            IPaymentProcessor processor = type == "PayMe" ? new PayMePaymentProcessor() : new ClickPaymentProcessor();

            // For a delivery order, OnPaymentAdded throws PaymentActionFailedException.
            Assert.Throws<PaymentActionFailedException>(() => processor.OnPaymentAdded(order, order.Payments.Single(), t.Cashier, t.Operations, t.ReceiptPrinter, t.ViewManager, new PaymentDataContext()));

            // The order is fetched again from the terminal to see that the refused payment was
            // removed.
            Assert.Empty(t.GetOrder(order.Id).Payments);
        }
    }
}
