/*
 * Takes payment for call-center delivery orders by creating a PayMe receipt for the payment sum,
 * texting its link to the order's phone and polling until it is paid or the configured wait runs
 * out. Register builds the processor, and both OnPaymentAdded overloads pass delivery orders to
 * PayMePay and reject other orders. A failed step marks the delivery order with a problem instead
 * of throwing. OnPaymentDeleted cancels the receipt whose id it reads from the order's external
 * data under the payment type id, the key TimeToCoockingDetectWorker also waits for.
 */
namespace Plugin.Ixtano.App.Processors.PayMe
{
    using System;
    using Clients.PayMe.Models;
    using Plugin.Ixtano.App.Extensions;
    using Plugin.Ixtano.App.Extensions.Order;
    using Plugin.Ixtano.App.Extensions.PayMe;
    using Plugin.Ixtano.App.Processors.Base;
    using Polly;
    using Resto.Front.Api.Data.Orders;
    using Resto.Front.Api.Data.Payments;
    using Resto.Front.Api.Exceptions;
    using Resto.Front.Api.UI;

    internal sealed class PayMeCallCenterPaymentProcessor : CallCenterPaymentProcessorBase
    {
        public const string PaymentName = "PayMe КЦ";

        public override string PaymentSystemName => PaymentName;

        /// <summary>
        /// Returns null when construction throws, so the caller gets no registration; both kinds of
        /// failure are only logged.
        /// </summary>
        public static IDisposable Register()
        {
            IDisposable processor = null;

            try
            {
                processor = new PayMeCallCenterPaymentProcessor();
                Serilog.Log.Information("{ProcessorName} was registered.", nameof(PayMeCallCenterPaymentProcessor));
            }
            catch (LicenseRestrictionException ex)
            {
                Serilog.Log.Error(ex, "{ProcessorName} was not registered.", nameof(PayMeCallCenterPaymentProcessor));
            }
            catch (System.Exception ex)
            {
                Serilog.Log.Error(ex, ex.Message);
            }

            return processor;
        }

        /// <summary>
        /// Reports the rejection through the error message list, while the overload with a view
        /// manager shows a popup; neither removes the payment item, the message asks the user to.
        /// </summary>
        public override void OnPaymentAdded(IOrder order, IPaymentItem paymentItem)
        {
            if (order is IDeliveryOrder deliveryOrder)
            {
                PayMePay(deliveryOrder, paymentItem);
            }
            else
            {
                PluginContext.Operations.AddErrorMessage($"Тип оплаты {paymentItem.Type.Name} не предназначен для использования в зале.\nДля корректной работы его необходимо удалить из заказа.");
            }
        }

        public override void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IViewManager vm)
        {
            if (order is IDeliveryOrder deliveryOrder)
            {
                PayMePay(deliveryOrder, paymentItem);
            }
            else
            {
                vm.ShowErrorPopup($"Тип оплаты {paymentItem.Type.Name} не предназначен для использования в зале.\nДля корректной работы его необходимо удалить из заказа.");
            }
        }

        public override void OnPaymentDeleted(IOrder order, IPaymentType paymentType)
        {
            var currentOrder = PluginContext.Operations.GetOrderById(order.Id);
            var customData = currentOrder.GetExternalData<Models.PayMePaymentCustomData>(paymentType.Id.ToString());
            PluginContext.ReceiptClient.CancelReceipt(customData.ReceiptId);
        }

        private void PayMePay(IDeliveryOrder deliveryOrder, IPaymentItem paymentItem)
        {
            // Runs in the background so the payment hook returns at once; the outcome reaches the
            // user only as a delivery problem, and an exception is only logged.
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    var phone = deliveryOrder.Phone;

                    if (string.IsNullOrWhiteSpace(phone))
                    {
                        deliveryOrder.SetDeliveryProblem(PluginContext.Operations, "Отсутствует номер телефона, не возможно создать платеж.");
                        return;
                    }

                    if (!deliveryOrder.CanPayMeFiscalize())
                    {
                        deliveryOrder.SetDeliveryProblem(PluginContext.Operations, $"Невозможно фискализировать данный заказ.");
                        return;
                    }

                    var createResponse = PluginContext.ReceiptClient.CreateReceipt(deliveryOrder.Id.ToString(), paymentItem.Sum, deliveryOrder.ToDetail());
                    var receipt = createResponse?.Data?.Result?.Receipt;

                    // A null at any level of the response counts as failure, and only a receipt in
                    // the Created state is sent by SMS.
                    if (receipt == null || receipt.State != Clients.PayMe.Enums.ReceiptState.Created)
                    {
                        deliveryOrder.SetDeliveryProblem(PluginContext.Operations, $"Не удалось провести оплату заказа, попробуйте еще раз или выберите другой тип оплаты.");
                        return;
                    }

                    var invoiceResponse = PluginContext.ReceiptClient.SendSmsInvoice(receipt.Id, deliveryOrder.Phone);

                    if (invoiceResponse?.Data?.Result?.Success != true)
                    {
                        deliveryOrder.SetDeliveryProblem(PluginContext.Operations, "Отправить ссылку на номер не удалось.");
                        return;
                    }

                    var isSuccess = PayWait(deliveryOrder, paymentItem, receipt.Id);

                    if (!isSuccess)
                    {
                        deliveryOrder.SetDeliveryProblem(PluginContext.Operations, "Время ожидания оплаты истекло.");
                        return;
                    }
                }
                catch (System.Exception ex)
                {
                    Serilog.Log.Error(ex, ex.Message);
                }
            });
        }

        /// <summary>
        /// Polls every 10 seconds. Example: WaitingForPaymentInMinutes = 15 gives 900 seconds and
        /// 90 retries, so CheckPayMePay runs up to 91 times, about 15 minutes; a wait under 10
        /// seconds gives 0 retries and a single check.
        /// </summary>
        private bool PayWait(IDeliveryOrder deliveryOrder, IPaymentItem paymentItem, string receiptId)
        {
            // максимальное время ожидания предоплаты
            var waitingSeconds = (int)TimeSpan.FromMinutes(PluginContext.IxtanoPluginConfig.WaitingForPaymentInMinutes).TotalSeconds;
            // интервал обновления
            var sleepTimeSpan = TimeSpan.FromSeconds(10);
            // кол-во попыток
            var retryCount = (int)(waitingSeconds / sleepTimeSpan.TotalSeconds);

            // Retries only while the check returns false, with an empty retry callback; an
            // exception from the check is not handled here and reaches PayMePay's catch.
            var policy = Polly.Policy.HandleResult<bool>(item => item == false)
                .WaitAndRetry(
                    retryCount,
                    item => sleepTimeSpan,
                    (result, timeSpan, retryNumber, context) =>
                    {
                    });

            // Returns the last check's result, false once all retries are used.
            return policy.Execute(() => paymentItem.CheckPayMePay(deliveryOrder, receiptId));
        }
    }
}
