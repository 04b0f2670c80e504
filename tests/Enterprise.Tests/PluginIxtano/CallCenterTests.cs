/*
 * Runs the call-centre payment processors on an IxtanoStand terminal. Each test registers one
 * watcher, adds a delivery order and adds a payment by type name. For Click, the watcher creates a
 * merchant invoice under the payment item's id, and after the guest pays through its link the
 * order gets Click custom data with no problem flag. Deleting the payment item then reverses the
 * invoice and removes that data. The PayMe tests show the problem flag set when time runs out and
 * the error raised when the type is used on a dining-room order.
 */
using System;
using System.Linq;
using Clients.Click.Enums;
using Plugin.Ixtano;
using Plugin.Ixtano.App.Extensions.Order;
using Plugin.Ixtano.App.Models;
using Plugin.Ixtano.App.Processors.Click;
using Plugin.Ixtano.App.Processors.PayMe;
using Resto.Front.Api.Stand.Entities;
using Xunit;

namespace Enterprise.Tests.PluginIxtano
{
    /// <summary>The call-centre watchers on delivery orders, driven by the terminal's notifications.</summary>
    public class CallCenterTests
    {
        [Fact]
        public void Click_link_sent_payment_awaited_and_refunded_when_removed()
        {
            var t = IxtanoStand.Start();
            using var watcher = ClickCallCenterPaymentProcessor.Register();
            var delivery = t.AddDeliveryOrder("998901234567", IxtanoStand.Product(t).Number);
            var item = t.AddPayment(delivery.Id, "Click КЦ").Payments.Single();
            // The Click invoice is keyed by the payment item's id as text.
            var transId = item.Id.ToString();

            // The watcher, not this test, creates the invoice, so the read is repeated through
            // WaitFor until it returns a value.
            Assert.NotNull(IxtanoStand.WaitFor(() => PluginContext.MerchantClient.GetPaymentStatus(transId)));
            IxtanoStand.GuestPays(PluginContext.MerchantClient.GetPayLink(item.Sum, transId));
            Assert.NotNull(IxtanoStand.WaitFor(() => t.GetOrder(delivery.Id).GetExternalData<ClickPaymentCustomData>(item.Type.Id.ToString())));
            Assert.False(((DeliveryOrder)t.GetOrder(delivery.Id)).HasProblem);

            var session = t.Operations.CreateEditSession();
            session.DeletePaymentItem(item, t.GetOrder(delivery.Id));
            // Submitting the deletion triggers the reversal that is checked right after.
            t.Operations.SubmitChanges(t.Credentials, session);

            Assert.Equal(PaymentStatus.Reversed, PluginContext.MerchantClient.GetPaymentStatus(transId).PaymentStatus);
            Assert.Null(t.GetOrder(delivery.Id).GetExternalData<ClickPaymentCustomData>(item.Type.Id.ToString()));
        }

        [Fact]
        public void PayMe_problem_flagged_when_payment_time_runs_out()
        {
            // A waiting time of zero minutes lets the payment time run out at once, so the problem
            // flag can be awaited.
            var t = IxtanoStand.Start(waitingForPaymentInMinutes: 0);
            using var watcher = PayMeCallCenterPaymentProcessor.Register();
            var delivery = t.AddDeliveryOrder("998901234567", IxtanoStand.Product(t).Number);

            t.AddPayment(delivery.Id, "PayMe КЦ");

            var flagged = IxtanoStand.WaitFor(() => t.GetOrder(delivery.Id) is DeliveryOrder { HasProblem: true } d ? d : null);
            Assert.Equal("Время ожидания оплаты истекло.", flagged.ProblemComment);
        }

        [Fact]
        public void Dining_room_order_is_told_the_type_is_for_delivery()
        {
            var t = IxtanoStand.Start();
            using var watcher = PayMeCallCenterPaymentProcessor.Register();

            // The order made here is not a delivery order, so the watcher answers with an error
            // message instead of taking the payment.
            IxtanoStand.OrderWithPayment(t, "PayMe КЦ");

            Assert.Contains(t.Messages, m => m.Kind == "error" && m.Text.StartsWith("Тип оплаты PayMe КЦ не предназначен"));
        }
    }
}
