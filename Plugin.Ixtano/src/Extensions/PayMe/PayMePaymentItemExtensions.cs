/*
 * Checks a PayMe receipt and, once it is paid, saves the phone and receipt id on the order as
 * external data. The receipt check decides the result. The saving runs on a background task that
 * the method doesn't wait for, and its errors are only logged.
 */
using System;
using Clients.PayMe.Enums;
using Clients.PayMe.Models;
using Plugin.Ixtano.App.Exceptions;
using Plugin.Ixtano.App.Extensions.Order;
using Plugin.Ixtano.App.Models;
using RestSharp;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Serilog;
using System.Threading.Tasks;
using Resto.Front.Api.Exceptions;

namespace Plugin.Ixtano.App.Extensions.PayMe
{
    /// <summary>
    /// Предоставляет методы расширения для <see cref="IPaymentItem"/>
    /// </summary>
    public static class PayMePaymentItemExtensions
    {
        public static bool CheckPayMePay(this IPaymentItem paymentItem, IOrder order, string receiptId)
        {
            try
            {
                var receipt = PluginContext.ReceiptClient.CheckReceipt(receiptId);
                var receiptResult = receipt?.Data?.Result;

                // A null receipt, Data or Result at any level means there is no usable answer, so
                // the payment counts as unpaid.
                if (receiptResult is null) return false;

                // Only the Paid state returns true; every other state returns false with nothing
                // saved.
                if (receiptResult.State is ReceiptState.Paid)
                {
                    Task.Run(()
                        =>
                            {
                                try
                                {
                                    // Earlier data is read under the payment item id, while the
                                    // new data is stored under the payment type id.
                                    var paymentExternalData = order.GetExternalData<PayMePaymentCustomData>(
                                        paymentItem.Id.ToString());

                                    var phone = paymentExternalData?.Phone;

                                    // A delivery order's phone replaces any phone saved earlier.
                                    if (order is IDeliveryOrder deliveryOrder)
                                    {
                                        phone = deliveryOrder.Phone;
                                    }

                                    var paymentData = new PayMePaymentCustomData
                                                      {
                                                          Phone = phone,
                                                          ReceiptId = receiptId
                                                      };

                                    // Unlike the Click check, no fiscalization request is sent
                                    // here; only the receipt id and phone are stored.
                                    order.TrySetExternalData(
                                        paymentItem.Type.Id.ToString(),
                                        paymentData,
                                        PluginContext.Operations);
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
                // Shown for 10 seconds when the synchronous part hits an
                // EntityAlreadyInUseException.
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
