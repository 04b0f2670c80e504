/*
 * Registers a call-center payment type for Click that only works on delivery orders. When the
 * payment is added to a delivery order, a background task checks the order, creates a Click
 * invoice for the payment sum through the merchant client, and polls the payment status until a
 * configured time runs out. Each failed step is written to the order as a delivery problem instead
 * of being thrown. Adding the payment to any other order only shows an error. Deleting the payment
 * looks up data stored on the order under the payment type id and, if any is found, asks the
 * merchant client to reverse the recorded payment id.
 */
using Plugin.Ixtano.App.Extensions;
using Plugin.Ixtano.App.Extensions.Click;
using Plugin.Ixtano.App.Extensions.Order;
using Plugin.Ixtano.App.Models;
using System;
using System.Threading.Tasks;
using Plugin.Ixtano.App.Processors.Base;
using Polly;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.Ixtano.App.Processors.Click
{
    /// <summary>
    /// Обработчик оплаты заказов через <c>Click</c> из Call-центра.
    /// </summary>
    internal sealed class ClickCallCenterPaymentProcessor : CallCenterPaymentProcessorBase
    {
        public const string PaymentName = "Click КЦ";

        public override string PaymentSystemName => PaymentName;

        public static IDisposable Register()
        {
            // Only the constructor runs here, so if it throws, the handle stays null. Licence
            // restrictions and other errors are logged separately, and the caller must accept a
            // null result.
            IDisposable disposable = null;
            try
            {
                disposable = new ClickCallCenterPaymentProcessor();
                Log.Information("{ProcessorName} was registered.", nameof(ClickCallCenterPaymentProcessor));
            }
            catch (LicenseRestrictionException e)
            {
                Log.Error(e, "{ProcessorName} was not registered.", nameof(ClickCallCenterPaymentProcessor));
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
            return disposable;
        }

        #region [Public Methods]

        /// <summary>
        /// Событие добавления типа оплаты в заказ.
        /// </summary>
        public override void OnPaymentAdded(IOrder order, IPaymentItem paymentItem)
        {
            // Both overloads behave the same. The only difference is where the hall-order error
            // goes: the operations message area here, or the view manager popup in the other
            // overload.
            if (order is IDeliveryOrder deliveryOrder)
            {
                ClickPay(deliveryOrder, paymentItem);
                return;
            }

            PluginContext.Operations.AddErrorMessage($"Тип оплаты {paymentItem.Type.Name} не предназначен для использования в зале.\nДля корректной работы его необходимо удалить из заказа.");
        }

        /// <summary>
        /// Событие добавления типа оплаты в заказ с вью менеджером.
        /// </summary>
        public override void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IViewManager vm)
        {
            if (order is IDeliveryOrder deliveryOrder)
            {
                ClickPay(deliveryOrder, paymentItem);
                return;
            }

            vm.ShowErrorPopup($"Тип оплаты {paymentItem.Type.Name} не предназначен для использования в зале.\nДля корректной работы его необходимо удалить из заказа.");
        }


        /// <summary>
        /// Событие удаления типа оплаты из заказа.
        /// </summary>
        public override void OnPaymentDeleted(IOrder order, IPaymentType paymentType)
        {
            // The order is read again by id rather than using the passed instance. The stored data
            // is keyed by the payment type id as text, and an absent entry makes the deletion a
            // no-op.
            var customData = PluginContext.Operations.GetOrderById(order.Id).GetExternalData<ClickPaymentCustomData>(paymentType.Id.ToString());
            if (customData == default)
            {
                return;
            }

            PluginContext.MerchantClient.PaymentReversal(customData.PaymentId);
        }

        #endregion

        #region [Private Methods]

        /// <summary>
        /// Создание счёта Click по номеру телефона и ожидание оплаты в фоне.
        /// </summary>
        private void ClickPay(IDeliveryOrder deliveryOrder, IPaymentItem paymentItem)
        {
            // The work runs on a thread-pool task, so the event handler returns immediately.
            // Results reach staff only through delivery problems on the order, and any exception
            // is only logged.
            Task.Run(() =>
            {
                try
                {
                    var phone = deliveryOrder.Phone;
                    if (string.IsNullOrWhiteSpace(phone))
                    {
                        deliveryOrder.SetDeliveryProblem(PluginContext.Operations, "Отсутствует номер телефона, не возможно создать платеж.");
                        return;
                    }

                    // The phone check comes first. An order with no phone gets the phone message
                    // even if it also cannot be fiscalized.
                    if (!deliveryOrder.CanClickFiscalize())
                    {
                        deliveryOrder.SetDeliveryProblem(PluginContext.Operations, "Невозможно фискализировать данный заказ.");
                        return;
                    }

                    // The payment item id, as text, is passed with the phone and the item sum, so
                    // each payment item gets its own invoice.
                    var succeeded = PluginContext.MerchantClient.CreateInvoice(phone, paymentItem.Sum, paymentItem.Id.ToString());
                    if (!succeeded)
                    {
                        deliveryOrder.SetDeliveryProblem(PluginContext.Operations, "Не удалось провести оплату заказа, попробуйте еще раз или выберите другой тип оплаты.");
                        return;
                    }

                    succeeded = PayWait(deliveryOrder, paymentItem);
                    if (!succeeded)
                    {
                        deliveryOrder.SetDeliveryProblem(PluginContext.Operations, "Время ожидания оплаты истекло.");
                        return;
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, ex.Message);
                }
            });
        }

        /// <summary>
        /// Проверка оплаты через указанное кол-во минут или количество раз для примерного времени в минутах.
        /// </summary>
        private bool PayWait(IDeliveryOrder deliveryOrder, IPaymentItem paymentItem)
        {
            // Worked example: a 5-minute setting gives 300 seconds, then 300 / 10 = 30 retries.
            // That is one check plus up to 30 more, 10 seconds apart. A setting of 0 gives no
            // retries and a single check.
            var timeInSec = (int)TimeSpan.FromMinutes(PluginContext.IxtanoPluginConfig.WaitingForPaymentInMinutes).TotalSeconds;
            var sleepTimeSpan = TimeSpan.FromSeconds(10);

            var retryCount = (int)((timeInSec / sleepTimeSpan.TotalSeconds));
            // The policy retries only while the check returns false. Once the retries run out, it
            // returns the last false instead of throwing. Exceptions from the check are not
            // handled here and reach the catch in ClickPay.
            var waitPolicy = Policy.HandleResult<bool>(item => !item)
                .WaitAndRetry(
                    retryCount,
                    item => sleepTimeSpan,
                    (result, timeSpan, retryNumber, context) =>
                    {
                    });

            // This blocks the background thread for the whole wait, sleeping between checks.
            return waitPolicy.Execute(() => paymentItem.CheckClickPay(deliveryOrder, PluginContext.Operations));
        }

        #endregion
    }
}
