/*
 * Handles PayMe payments for hall orders and rejects delivery orders at both entry points.
 * CollectData asks for a phone number on a keyboard view and stores it in the payment data
 * context. OnPaymentAdded reads that phone, creates a PayMe receipt for the item sum, and either
 * texts a pay link or prints a QR code. It then saves the receipt id on the order under the
 * payment item id. Pay reads that id back and shows a waiting view that polls the payment status
 * while a second screen shows the QR code. ReturnPayment cancels the receipt.
 */
using Awesome.Iiko.ViewSession.Helpers;
using Plugin.Ixtano.App.Extensions;
using Plugin.Ixtano.App.Extensions.Order;
using Plugin.Ixtano.App.Extensions.PayMe;
using Plugin.Ixtano.App.Models;
using Plugin.Ixtano.App.Wpf.Views;
using Plugin.Ixtano.App.Wpf.Views.GuestScreen;
using Clients.PayMe.Enums;
using Clients.PayMe.Extensions;
using System;
using System.Threading.Tasks;
using System.Xml.Linq;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.Extensions;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.Ixtano.App.Processors.PayMe
{
    /// <summary>
    /// Активный обработчик оплаты заказов через <c>PayMe</c>.
    /// </summary>
    internal sealed class PayMePaymentProcessor : MarshalByRefObject, IPaymentProcessor
    {
        #region [IPaymentProcessor Members]

        /// <summary>
        /// Ключ обработчика оплаты.
        /// </summary>
        public const string PaymentKey = "paymepay";

        /// <summary>
        /// Ключ обработчика оплаты.
        /// </summary>
        public string PaymentSystemKey => PaymentKey;

        /// <summary>
        /// Наименование обработчика оплаты.
        /// </summary>
        public string PaymentSystemName => "PayMe external pay";

        #endregion

        #region [Infinite Lifetime]

        /// <summary>
        /// Корректное удаление в домене приложения.
        /// </summary>
        public override object InitializeLifetimeService() => null;

        #endregion

        /// <summary>
        /// Зарегистрировать внешний тип оплаты через PayMe.
        /// </summary>
        public static IDisposable Register()
        {
            IDisposable disposable = null;
            try
            {
                // If registration throws, the method returns null. Licence restrictions are logged
                // apart from other errors.
                disposable = PluginContext.Operations.RegisterPaymentSystem(new PayMePaymentProcessor(), false);
                Log.Information("{ProcessorName} was registered.", nameof(PayMePaymentProcessor));
            }
            catch (LicenseRestrictionException e)
            {
                Log.Error(e, "{ProcessorName} was not registered.", nameof(PayMePaymentProcessor));
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
            return disposable;
        }

        #region [IPaymentProcessor Members]

        public void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            var order = PluginContext.Operations.GetOrderById(orderId);
            // The fiscalization check runs before the delivery check. An order that fails both
            // gets the fiscalization message, and neither check opens any UI.
            if (!order.CanPayMeFiscalize())
            {
                throw new PaymentActionFailedException("Невозможно фискализировать данный заказ");
            }

            if (order is IDeliveryOrder)
            {
                throw new PaymentActionFailedException("Зака доставки необходимо оплачивать через оплату с типом PayMe КЦ");
            }

            try
            {
                // This starts as a cancellation, so a view session that ends without a confirm is
                // treated as cancelled. The check after ShowView reads whatever the callbacks last
                // set.
                Exception exception = new PaymentActionCancelledException();
                string phone = null;

                PluginContext.ViewSession.ShowView(() => PhoneKeyboardView.Generator("PAYME", "Введите номер телефона для отправки ссылки на оплату", (arg) =>
                {
                    // The confirm callback clears the pending exception and keeps the raw keyboard
                    // value. There is no format check here, so blank input is handled later as "no
                    // phone".
                    exception = null;
                    phone = arg;
                    PluginContext.ViewSession.Close();
                }, () =>
                {
                    exception = new PaymentActionCancelledException();
                    PluginContext.ViewSession.Close();
                }));

                if (exception != null)
                {
                    throw exception;
                }

                // The phone travels in this wrapper type. OnPaymentAdded must read the same
                // generic type to get it back.
                context.SetCustomData(new PaymentCustomData<PayMePaymentCustomData>
                {
                    Data = new PayMePaymentCustomData
                    {
                        Phone = phone
                    }
                });

            }
            catch (PaymentActionCancelledException)
            {
                throw;
            }
            catch (PaymentActionFailedException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Unlike the other methods, an unexpected error here becomes a cancellation, not a
                // failure.
                Log.Error(ex, ex.Message);
                throw new PaymentActionCancelledException();
            }
        }

        public void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {

            if (order is IDeliveryOrder)
            {
                // The payment item is removed and the change submitted before throwing, so the
                // rejected payment does not stay on the delivery order.
                var session = operationService.CreateEditSession();
                session.DeletePaymentItem(paymentItem, order);
                session.SubmitChanges(operationService);
                throw new PaymentActionFailedException("Зака доставки необходимо оплачивать через оплату с типом PayMe КЦ");
            }

            // This can be null if no phone data was set. The null-conditional chains below then
            // treat it as having no phone and take the QR print path.
            var customData = context.GetCustomData<PaymentCustomData<PayMePaymentCustomData>>();

            try
            {
                var allowPayLink = !string.IsNullOrWhiteSpace(customData?.Data?.Phone);

                // The order id is the external receipt key, and the amount is the payment item
                // sum, so a split order bills only this payment's part.
                var receiptResponse = PluginContext.ReceiptClient.CreateReceipt(order.Id.ToString(), paymentItem.Sum, order.ToDetail());
                // Success requires a non-null receipt in the Created state. Any other response
                // falls through to removing the payment item below.
                if (receiptResponse?.Data?.Result?.Receipt is { } receipt)
                {
                    if (receipt.State == ReceiptState.Created)
                    {
                        PluginContext.Operations.AddNotificationMessage("Оплата успешно создана.", TimeSpan.FromSeconds(5));
                        if (allowPayLink)
                        {
                            var sendResponse = PluginContext.ReceiptClient.SendSmsInvoice(receipt.Id, customData.Data.Phone);
                            if (sendResponse?.Data?.Result?.Success == true)
                            {
                                PluginContext.Operations.AddNotificationMessage($"Ссылка для оплаты была отправлена на номер: {customData.Data.Phone}.", TimeSpan.FromSeconds(5));
                            }
                            else
                            {
                                PluginContext.Operations.AddErrorMessage($"Отправить ссылку на номер не удалось.", TimeSpan.FromSeconds(8));
                                // A failed SMS send switches to the printed QR code, so the guest
                                // still gets a way to pay.
                                allowPayLink = false;
                            }
                        }
                        else
                        {
                            PluginContext.Operations.AddNotificationMessage("Оплата применена без номера телефона.", TimeSpan.FromSeconds(5));
                        }

                        if (!allowPayLink)
                        {
                            var title = "Для заказа номер телефона не был указан.";
                            // The QR code encodes the PayMe pay link built from the receipt id. It
                            // is printed with a short heading as a document.
                            var link = PluginContext.PayMeConfig.GetPayLink(receipt.Id);

                            var xml = new XElement(
                                "left",
                                new XElement("split", title),
                                new XElement("np"),
                                new XElement("split", "QR code для оплаты:"),
                                link.GetQrCode());

                            PluginContext.Operations.Print(xml);
                        }

                        // Stored under the payment item id. Pay reads the receipt id back with the
                        // same key, so the key must match.
                        order.SetExternalData(paymentItem.Id.ToString(), new PayMePaymentCustomData
                        {
                            Phone = customData?.Data?.Phone,
                            ReceiptId = receipt.Id
                        }, operationService);
                        return;
                    }
                }

                // This is reached when the response, result or receipt is missing, or the receipt
                // was not Created. The payment item is deleted first, so the order keeps no unpaid
                // PayMe item.
                var session = operationService.CreateEditSession();
                session.DeletePaymentItem(paymentItem, order);
                session.SubmitChanges(operationService);
                throw new PaymentActionFailedException("Не удалось провести операцию.\nПовторите позже или выберите другой тип оплаты.");
            }
            catch (PaymentActionCancelledException)
            {
                throw;
            }
            catch (PaymentActionFailedException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
                throw new PaymentActionFailedException(ex.Message);
            }
        }

        public bool OnPreliminaryPaymentEditing(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            return false;
        }

        public void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {

        }

        public void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
        {

        }

        public void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            // This lookup is outside the try. A null order id throws InvalidOperationException
            // unwrapped. The data is keyed by the payment type id, and if the lookup yields null,
            // the failure inside the try becomes a PaymentActionFailedException.
            var orderCustomData = PluginContext.Operations.GetOrderById(orderId.Value).GetExternalData<PayMePaymentCustomData>(paymentTypeId.ToString());

            try
            {
                var refundResponse = PluginContext.ReceiptClient.CancelReceipt(orderCustomData.ReceiptId);
                if (refundResponse?.Data?.Result?.Receipt is { } receipt)
                {
                    // The refund counts as done only when the cancelled receipt comes back in the
                    // Canceled state; any other state, or a response without a receipt, fails the
                    // return.
                    if (receipt.State == ReceiptState.Canceled)
                    {
                        return;
                    }
                }

                throw new PaymentActionFailedException("Не удалось выполнить возврат средств, повторите запрос позже.");
            }
            catch (PaymentActionCancelledException)
            {
                throw;
            }
            catch (PaymentActionFailedException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
                throw new PaymentActionFailedException(ex.Message);
            }
        }


        public bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context)
        {
            return false;
        }


        public void Pay(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            // This reads the receipt id saved by OnPaymentAdded under the payment item id. Because
            // it is outside the try, a failure here is not wrapped.
            var customData = order.GetExternalData<PayMePaymentCustomData>(paymentItem.Id.ToString());
            try
            {
                // This uses the same preset-to-cancel pattern as CollectData. Only the success
                // callback clears it.
                Exception exception = new PaymentActionCancelledException();
                GuestQrCodeView guestQrCodeView = null;
                var qrValue = PluginContext.PayMeConfig.GetPayLink(customData.ReceiptId);

                var description = "Отсканируйте QR-код для\u00A0оплаты PayMe";

                // The waiting view gets a title, a caption, a callback that receives the view once
                // shown, success and cancel callbacks, and a check function that polls
                // CheckPayMePay with the stored receipt id.
                PluginContext.ViewSession.ShowView(() => WaitPayView.Generator(
                    "PAYME", "Ожидание оплаты гостя",
                    (view) =>
                    {
                        // The guest window is created on the waiting view's dispatcher thread. It
                        // only opens when a non-primary screen exists, and a failure to show it is
                        // logged and does not stop the payment.
                        view.Dispatcher.Invoke(() =>
                        {
                            try
                            {
                                var screen = ScreenHelper.GetScreen(item => !item.Primary);
                                if (screen != null)
                                {
                                    guestQrCodeView = GuestQrCodeView.Generator() as GuestQrCodeView;
                                    guestQrCodeView.Show();

                                    guestQrCodeView.Model.SetNormalState("ОЖИДАЕТ ОПЛАТЫ", description, qrValue);
                                }
                                else
                                {
                                    Log.Information($"There is no guest screen, a second monitor is required to display the QR-code");
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Information("Гостевое окно не удалось вывести: {ErrorMEssage}", ex.Message);
                            }
                        });
                    },
                    () =>
                    {
                        exception = null;
                        // The guest window may never have been created, so every access uses the
                        // null-conditional operator. Each update goes through that window's own
                        // dispatcher.
                        guestQrCodeView?.Dispatcher.Invoke(() =>
                        {
                            guestQrCodeView?.Model.SetSuccessState("ОПЛАЧЕНО", description, qrValue);
                        });
                        PluginContext.ViewSession.Close();
                    },
                    () =>
                    {
                        exception = new PaymentActionCancelledException();
                        guestQrCodeView?.Dispatcher.Invoke(() =>
                        {
                            guestQrCodeView?.Model.SetFailState("ОТМЕНА", description, qrValue);
                        });
                        PluginContext.ViewSession.Close();
                    }, () => paymentItem.CheckPayMePay(order, customData.ReceiptId)));

                // After the waiting view closes, the guest window stays up for two seconds so the
                // guest can see the final state. The task is not awaited, so Pay returns without
                // waiting for it.
                Task.Run(() =>
                {
                    Task.Delay(TimeSpan.FromSeconds(2)).Wait();
                    guestQrCodeView?.Dispatcher.Invoke(() =>
                    {
                        guestQrCodeView?.Close();
                    });
                });

                // This throws the cancellation unless the success callback ran. The result is
                // decided by which callback ran last before the session closed.
                if (exception != null)
                {
                    throw exception;
                }
            }
            catch (PaymentActionCancelledException)
            {
                throw;
            }
            catch (PaymentActionFailedException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
                // Any unexpected error, including one from the guest screen code, becomes a failed
                // payment action carrying the original message.
                throw new PaymentActionFailedException(ex.Message);
            }
        }

        public void ReturnPaymentWithoutOrder(decimal sum, Guid? orderId, Guid paymentTypeId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager)
        {

        }

        public void PaySilently(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
        {

        }

        #endregion
    }
}
