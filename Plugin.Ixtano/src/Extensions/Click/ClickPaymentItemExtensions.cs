/*
 * Confirms a Click payment item with the merchant service and, once it is confirmed, saves the
 * payment's phone and id on the order and sends the order for fiscalization. The status check is
 * synchronous and decides the result. The saving and fiscalization run on a background task that
 * the method doesn't wait for, so true means only that the payment was confirmed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Ixtano.App.Extensions.Order;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Exceptions;
using Serilog;
using Clients.Click.Enums;
using Clients.Click.Models;
using Plugin.Ixtano.App.Models;

namespace Plugin.Ixtano.App.Extensions.Click
{
    /// <summary>
    /// Предоставляет методы расширения для <see cref="IPaymentItem"/>
    /// </summary>
    public static class ClickPaymentItemExtensions
    {
        public static bool CheckClickPay(this IPaymentItem paymentItem, IOrder order, IOperationService operationService)
        {
            try
            {
                // The payment item's id is the key under which the merchant service is queried.
                var statusResponse = PluginContext.MerchantClient.GetPaymentStatus(paymentItem.Id.ToString());

                if (statusResponse is null) return false;

                // Any status other than Confirmed returns false with no side effects.
                if (statusResponse.PaymentStatus is PaymentStatus.Confirmed)
                {
                    Task.Run(()
                        =>
                                 {
                                     try
                                     {
                                         // Earlier data is read under the payment item id, while
                                         // the new data below is stored under the payment type id.
                                         var paymentExternalData = order.GetExternalData<ClickPaymentCustomData>(
                                             paymentItem.Id.ToString());

                                         var phone = paymentExternalData?.Phone;

                                         // For delivery orders, the delivery phone replaces any
                                         // phone saved earlier.
                                         if (order is IDeliveryOrder deliveryOrder)
                                         {
                                             phone = deliveryOrder.Phone;
                                         }

                                         var paymentData = new ClickPaymentCustomData
                                                           {
                                                               PaymentId = statusResponse.PaymentId,
                                                               Phone = phone
                                                           };

                                         order.TrySetExternalData(
                                             paymentItem.Type.Id.ToString(),
                                             paymentData,
                                             operationService);

                                         // The request carries the payment id returned by the
                                         // status call; a FiscalizationException here is only
                                         // logged by the catch below.
                                         var result = PluginContext.MerchantClient.PaymentFiscalization(order.ToFiscalRequest(statusResponse.PaymentId));

                                         Log.Logger.Information("Fiscalization request from 'click' service? return {FiscalResult}", result);
                                     }
                                     catch (Exception ex)
                                     {
                                         Log.Error(ex, "Не удалось сохранить данные о платеже: {ErrorMessage}", ex.Message);
                                     }
                                 });

                    return true;
                }

                return false;
            }
            catch (EntityAlreadyInUseException)
            {
                // An EntityAlreadyInUseException from the synchronous part shows this message for
                // 10 seconds.
                PluginContext.Operations.AddErrorMessage("Не удается завершить оплату заказа, пожалуйста закройте окно редактора.", TimeSpan.FromSeconds(10));
                return false;
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
                return false;
            }
        }
    }
}
