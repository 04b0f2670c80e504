/*
 * Runs the kitchen-dispatch worker by hand, one Elapsed call at a time. A paid Click order must
 * reach the kitchen only once its payment data is stored under the payment type's id and the order
 * is not held open in the editor.
 */
using Plugin.Ixtano.App.Extensions.Order;
using Plugin.Ixtano.App.Models;
using Plugin.Ixtano.App.Workers;
using Resto.Front.Api.Data.Kitchen;
using Xunit;

namespace Enterprise.Tests.PluginIxtano
{
    public class WorkerTests
    {
        [Fact]
        public void Paid_order_goes_to_cooking_and_kitchen_screen_once_its_payment_data_is_saved()
        {
            var t = IxtanoStand.Start();
            // The using declaration disposes the worker at the end of the test.
            using var worker = new TimeToCoockingDetectWorker();
            var (order, item) = IxtanoStand.OrderWithPayment(t, "Click");

            // There is no external data yet, so this first run sends nothing.
            worker.Elapsed();
            Assert.DoesNotContain(t.Printed, p => p.Kind == "kitchen" && p.OrderId == order.Id);

            order.SetExternalData(item.Type.Id.ToString(), new ClickPaymentCustomData { PaymentId = "1" }, t.Operations);
            t.OpenOrder(order.Id);
            worker.Elapsed();
            // With the editor holding the order, the worker reports the failure in a message and
            // prints nothing.
            Assert.Contains(t.Messages, m => m.Text.StartsWith("Не удалось отправить заказ на готовку"));
            Assert.DoesNotContain(t.Printed, p => p.Kind == "kitchen" && p.OrderId == order.Id);

            // tried again once the editor is closed
            t.CloseOrderEditor();
            worker.Elapsed();

            Assert.Contains(t.Printed, p => p.Kind == "kitchen" && p.OrderId == order.Id);
            // Success also moves the order's kitchen status to Processing1.
            Assert.Contains(t.KitchenStatusChanges, c => c.OrderId == order.Id && c.Status == KitchenOrderItemProcessingStatus.Processing1);
        }
    }
}
