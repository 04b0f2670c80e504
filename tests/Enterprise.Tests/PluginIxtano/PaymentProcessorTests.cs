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
            context.SetCustomData(new PaymentCustomData<PayMePaymentCustomData> { Data = new PayMePaymentCustomData { Phone = "998901234567" } });
            var processor = new PayMePaymentProcessor();

            processor.OnPaymentAdded(order, item, t.Cashier, t.Operations, t.ReceiptPrinter, t.ViewManager, context);

            Assert.Contains(t.Messages, m => m.Text == "Ссылка для оплаты была отправлена на номер: 998901234567.");
            var receiptId = order.GetExternalData<PayMePaymentCustomData>(item.Id.ToString()).ReceiptId;
            Assert.False(item.CheckPayMePay(order, receiptId));
            IxtanoStand.GuestPays(PluginContext.PayMeConfig.GetPayLink(receiptId));
            Assert.True(item.CheckPayMePay(order, receiptId));
            Assert.NotNull(IxtanoStand.WaitFor(() => order.GetExternalData<PayMePaymentCustomData>(item.Type.Id.ToString())));

            processor.ReturnPayment(item.Sum, order.Id, item.Type.Id, Guid.NewGuid(), t.PointOfSale, t.Cashier, t.ReceiptPrinter, t.ViewManager, new PaymentDataContext());
            Assert.Equal(global::Clients.PayMe.Enums.ReceiptState.Canceled, PluginContext.ReceiptClient.CheckReceipt(receiptId).Data.Result.State);
        }

        [Fact]
        public void Click_link_printed_as_qr_paid_by_guest_fiscalised_then_reversed()
        {
            var t = IxtanoStand.Start();
            var (order, item) = IxtanoStand.OrderWithPayment(t, "Click", IxtanoStand.Product(t).Number);
            var processor = new ClickPaymentProcessor();

            processor.OnPaymentAdded(order, item, t.Cashier, t.Operations, t.ReceiptPrinter, t.ViewManager, new PaymentDataContext());

            var link = PluginContext.MerchantClient.GetPayLink(item.Sum, item.Id.ToString());
            Assert.Contains(t.Printed, p => p.Text.Contains(link));
            Assert.False(item.CheckClickPay(order, t.Operations));
            IxtanoStand.GuestPays(link);
            Assert.True(item.CheckClickPay(order, t.Operations));
            var saved = IxtanoStand.WaitFor(() => order.GetExternalData<ClickPaymentCustomData>(item.Type.Id.ToString()));
            Assert.NotNull(saved.PaymentId);
            Assert.NotNull(IxtanoStand.WaitFor(() => t.LogLines.FirstOrDefault(l => l.Message.Contains("return True"))));

            processor.ReturnPayment(item.Sum, order.Id, item.Type.Id, Guid.NewGuid(), t.PointOfSale, t.Cashier, t.ReceiptPrinter, t.ViewManager, new PaymentDataContext());
            Assert.Equal(global::Clients.Click.Enums.PaymentStatus.Reversed, PluginContext.MerchantClient.GetPaymentStatus(item.Id.ToString()).PaymentStatus);
        }

        [Theory]
        [InlineData("PayMe")]
        [InlineData("Click")]
        public void Delivery_order_is_refused_and_its_payment_removed(string type)
        {
            var t = IxtanoStand.Start();
            var delivery = t.AddDeliveryOrder("998901234567", "1001");
            var order = t.AddPayment(delivery.Id, type);
            IPaymentProcessor processor = type == "PayMe" ? new PayMePaymentProcessor() : new ClickPaymentProcessor();

            Assert.Throws<PaymentActionFailedException>(() => processor.OnPaymentAdded(order, order.Payments.Single(), t.Cashier, t.Operations, t.ReceiptPrinter, t.ViewManager, new PaymentDataContext()));

            Assert.Empty(t.GetOrder(order.Id).Payments);
        }
    }
}
