namespace Plugin.Ixtano.App.Workers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Awesome.Iiko.ViewSession.Extensions;
    using Awesome.Worker.Base;
    using Plugin.Ixtano.App.Extensions;
    using Plugin.Ixtano.App.Extensions.Click;
    using Plugin.Ixtano.App.Extensions.Order;
    using Plugin.Ixtano.App.Extensions.PayMe;
    using Resto.Front.Api.Data.Orders;
    using Resto.Front.Api.Exceptions;

    /// <summary>
    /// Пытается перевести заказ в готовку в заданном интервале, до пересечения времени
    /// </summary>
    public sealed class TimeToCoockingDetectWorker : BaseWorker
    {
        /// <summary>
        /// Ids of orders already handled or already due when the worker was built; an order in this
        /// list is never sent to cooking again by this worker. An order locked by the editor is not
        /// added, so it is tried again on a later tick.
        /// </summary>
        private readonly List<Guid> _orderIds;

        public TimeToCoockingDetectWorker()
            : base(nameof(TimeToCoockingDetectWorker), TimeSpan.FromSeconds(10), true, Serilog.Log.Logger)
        {
            // Orders that already qualify at startup are recorded as handled rather than sent, so
            // only orders that become due later are acted on.
            _orderIds = PluginContext.Operations.GetOrders()
                .Where(CheckTimeToCooking)
                .Select(item => item.Id)
                .ToList();
        }

        public override void Elapsed()
        {
            var payMeCallCenterPaymentType = PluginContext.Operations.GetPayMeCallCenterPaymentType();
            var payMePaymentType = PluginContext.Operations.GetPayMePaymentType();

            var clickCallCenterPaymentType = PluginContext.Operations.GetClickCallCenterPaymentType();
            var clickPaymentType = PluginContext.Operations.GetClickPaymentType();

            // Filters run on every tick, so an order becomes a candidate once it is fully paid and
            // either within 90 minutes of delivery or new.
            PluginContext.Operations.GetOrders()
                .Where(CheckTimeToCooking)
                .Where(order => !_orderIds.Contains(order.Id))
                .ToList()
                .ForEach(order =>
                {
                    // Delivery orders flagged with a problem are skipped without being recorded,
                    // so they are tried again once the problem is cleared.
                    if (order is IDeliveryOrder deliveryOrder && deliveryOrder.HasProblem)
                    {
                        return;
                    }

                    // Each payment system check below returns without recording the order, so it
                    // is retried on a later tick until the payment's custom data appears. A payment
                    // type missing from the terminal is skipped.
                    var paymentIds = order.Payments.Select(item => item.Type.Id);
                    if (payMeCallCenterPaymentType != null && paymentIds.Contains(payMeCallCenterPaymentType.Id))
                    {
                        var payMePaymentCustomData = order.GetExternalData<Models.PayMePaymentCustomData>(payMeCallCenterPaymentType.Id.ToString());
                        // если не определяем ИД то компонент еще не прошел запрос
                        if (payMePaymentCustomData == null)
                        {
                            return;
                        }
                    }

                    if (payMePaymentType != null && paymentIds.Contains(payMePaymentType.Id))
                    {
                        var payMePaymentCustomData = order.GetExternalData<Models.PayMePaymentCustomData>(payMePaymentType.Id.ToString());
                        // если не определяем ИД то компонент еще не прошел запрос
                        if (payMePaymentCustomData == null)
                        {
                            return;
                        }
                    }

                    if (clickCallCenterPaymentType != null && paymentIds.Contains(clickCallCenterPaymentType.Id))
                    {
                        var clickPaymentCustomData = order.GetExternalData<Models.ClickPaymentCustomData>(clickCallCenterPaymentType.Id.ToString());
                        // если не определяем ИД то компонент еще не прошел запрос
                        if (clickPaymentCustomData == null)
                        {
                            return;
                        }
                    }

                    if (clickPaymentType != null && paymentIds.Contains(clickPaymentType.Id))
                    {
                        var clickPaymentCustomData = order.GetExternalData<Models.ClickPaymentCustomData>(clickPaymentType.Id.ToString());
                        // если не определяем ИД то компонент еще не прошел запрос
                        if (clickPaymentCustomData == null)
                        {
                            return;
                        }
                    }

                    try
                    {
                        order.DoCooking(PluginContext.Operations);
                        // The order is first sent to cooking, then after a two-second pause to the
                        // kitchen screen.
                        System.Threading.Thread.Sleep(TimeSpan.FromSeconds(2));
                        order.DoKitchenScreenCooking(PluginContext.Operations);
                    }
                    catch (EntityAlreadyInUseException)
                    {
                        // A locked order is not recorded, so it is retried on a later tick once the
                        // editor is closed.
                        PluginContext.Operations.AddWarningMessage("Не удалось отправить заказ на готовку, пожалуйста закройте окно редактора.");
                        return;
                    }
                    catch (System.Exception ex)
                    {
                        // Only delivery orders can carry a problem mark; other orders only get the
                        // log entry.
                        if (order is IDeliveryOrder)
                        {
                            order.SetDeliveryProblem(PluginContext.Operations, "Не удалось автоматически отправить заказ в готовку пожалуйста переведите заказ в готовку в ручном режиме и обратитесь к техническому специалисту.");
                        }

                        Serilog.Log.Error(ex, "Заказ {OrderNum}:{OrderId} не удалось перевести в готовку: {ErrorMessage}", order.Number, order.Id, ex.Message);
                    }

                    // Reached after success and after any other failure, so such an order gets at
                    // most one attempt.
                    _orderIds.Add(order.Id);
                });
        }

        /// <summary>
        /// Returns true when the payments sum exactly to the order total and the order is due: a
        /// delivery within 90 minutes or overdue, or any other order still in New status.
        /// </summary>
        private bool CheckTimeToCooking(IOrder order)
        {
            // если сумма платежей меньше чем сумма заказа не передаем в самовывоз пока не произойдет оплата
            if (order.Payments.Sum(item => item.Sum) != order.ResultSum)
            {
                return false;
            }

            if (order is IDeliveryOrder deliveryOrder)
            {
                var cookingTimeSpan = TimeSpan.FromMinutes(90);


                // если до доставки менее 1.5 ч.
                if (deliveryOrder.ExpectedDeliverTime - cookingTimeSpan < DateTime.Now)
                {
                    return true;
                }

                return false;
            }
            else
            {
                if (order.Status == OrderStatus.New)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
