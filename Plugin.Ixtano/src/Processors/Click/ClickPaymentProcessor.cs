/*
 * Click payment system registered with the front API. CollectData asks the cashier for a phone.
 * OnPaymentAdded then either sends an invoice to that phone and saves it in the order's external
 * data, or, without a phone, prints a QR pay link. Pay shows a waiting view that checks
 * CheckClickPay and shows the QR and status on a secondary screen when one is found; it throws a
 * cancellation unless the success callback ran. ReturnPayment reverses the payment by the Click
 * payment id stored on the order. Delivery orders are refused.
 */
using System;
using System.Xml.Linq;
using System.Windows;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Editors.Stubs;
using Awesome.Iiko.ViewSession.Helpers;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.Extensions;
using Plugin.Ixtano.App.Models;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;
using System.Threading.Tasks;
using Plugin.Ixtano.App.Extensions;
using System.Threading;
using Plugin.Ixtano.App.Wpf.Views;
using Plugin.Ixtano.App.Extensions.Click;
using System.Windows.Forms;
using Plugin.Ixtano.App.Wpf.Views.GuestScreen;
using Plugin.Ixtano.App.Extensions.Order;

namespace Plugin.Ixtano.App.Processors.Click
{
    /// <summary>
    /// MarshalByRefObject lets the host call this instance through a proxy across an application
    /// domain boundary.
    /// </summary>
    internal sealed class ClickPaymentProcessor : MarshalByRefObject, IPaymentProcessor
    {
        public const string PaymentKey = "clickpay";

        public string PaymentSystemKey => PaymentKey;

        public string PaymentSystemName => "Click external pay";

        public ClickPaymentProcessor()
        {
        }

        /// <summary>
        /// A null lease means the remoting proxy never expires while the host holds it.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public static IDisposable Register()
        {
            // Stays null when registration throws. Both kinds of failure, including a license
            // restriction, are logged and not rethrown, so callers must handle a null result.
            IDisposable result = null;

            try
            {
                result = PluginContext.Operations.RegisterPaymentSystem(new ClickPaymentProcessor(), false);
                Serilog.Log.Information("{ProcessorName} was registered.", nameof(ClickPaymentProcessor));
            }
            catch (LicenseRestrictionException ex)
            {
                Serilog.Log.Error(ex, "{ProcessorName} was not registered.", nameof(ClickPaymentProcessor));
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Runs before the payment item exists; the phone captured here reaches OnPaymentAdded only
        /// through the context's custom data.
        /// </summary>
        public void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            var order = PluginContext.Operations.GetOrderById(orderId);

            // Both checks fail before any view is shown, so the cashier gets the reason without
            // entering a phone.
            if (!order.CanClickFiscalize())
            {
                throw new PaymentActionFailedException("Невозможно фискализировать данный заказ");
            }

            if (order is IDeliveryOrder)
            {
                throw new PaymentActionFailedException($"Зака доставки необходимо оплачивать через оплату с типом {ClickCallCenterPaymentProcessor.PaymentName}");
            }

            try
            {
                // Starts as a cancellation, so leaving the view without the confirm callback
                // counts as cancelled; only confirm sets it to null.
                Exception innerException = new PaymentActionCancelledException();
                string phone = null;

                // The locals are read right after ShowView, so the code relies on it returning
                // only after a callback has closed the session.
                PluginContext.ViewSession.ShowView(() => 
                {
                    return PhoneKeyboardView.Generator(
                        "CLICK", "Введите номер телефона для отправки ссылки на оплату",
                        (arg) =>
                        {
                            innerException = null;
                            // Any string the keyboard returns is kept; OnPaymentAdded later treats
                            // a blank one as no phone.
                            phone = arg;

                            PluginContext.ViewSession.Close();
                        },
                        () =>
                        {
                            innerException = new PaymentActionCancelledException();
                            PluginContext.ViewSession.Close();
                        });
                });

                if (innerException != null)
                {
                    throw innerException;
                }

                // Wrapped in the same envelope that OnPaymentAdded reads back with GetCustomData.
                var customData = new PaymentCustomData<ClickPaymentCustomData>
                {
                    Data = new ClickPaymentCustomData
                    {
                        Phone = phone
                    }
                };

                context.SetCustomData(customData);
            }
            catch (PaymentActionCancelledException)
            {
                // Payment exceptions pass through unchanged; any other exception is logged and
                // rethrown as PaymentActionFailedException with the same message. The other
                // methods map exceptions the same way.
                throw;
            }
            catch (PaymentActionFailedException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, ex.Message);
                throw new PaymentActionFailedException(ex.Message);
            }
        }

        public void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            try
            {
                // The item is deleted and submitted before the throw, so the refused payment does
                // not stay on the delivery order.
                if (order is IDeliveryOrder deliveryOrder)
                {
                    var editSession = operationService.CreateEditSession();
                    editSession.DeletePaymentItem(paymentItem, deliveryOrder);
                    editSession.SubmitChanges(operationService);

                    throw new PaymentActionFailedException($"Зака доставки необходимо оплачивать через оплату с типом {ClickCallCenterPaymentProcessor.PaymentName}");
                }

                // data is null when CollectData set nothing; the null-conditional chain then
                // yields no phone, as a blank entry does.
                var data = context.GetCustomData<PaymentCustomData<ClickPaymentCustomData>>();
                bool hasPhone = !string.IsNullOrWhiteSpace(data?.Data?.Phone);

                if (hasPhone)
                {
                    // The payment item id is the invoice reference. It is also the key under which
                    // the phone is stored in the order's external data. The amount is the item's
                    // sum, as in the pay link for the same reference.
                    bool isSuccessSendSms = PluginContext.MerchantClient.CreateInvoice(data.Data.Phone, paymentItem.Sum, paymentItem.Id.ToString());

                    // External data is written only on success, so a failed invoice leaves the
                    // order unchanged apart from the removed item.
                    if (isSuccessSendSms)
                    {
                        PluginContext.Operations.AddNotificationMessage($"Ссылка для оплаты была отправлена на номер: {data.Data.Phone}.", TimeSpan.FromSeconds(5));
                        order.SetExternalData(paymentItem.Id.ToString(), new ClickPaymentCustomData
                        {
                            Phone = data.Data.Phone
                        }, operationService);
                    }

                    if (!isSuccessSendSms)
                    {
                        // Removing the item in its own edit session before throwing keeps the
                        // order free of a payment whose invoice was never sent.
                        var editSession = operationService.CreateEditSession();
                        editSession.DeletePaymentItem(paymentItem, order);
                        editSession.SubmitChanges(operationService);

                        throw new PaymentActionFailedException("Не удалось провести операцию.\nПовторите позже или выберите другой тип оплаты.");
                    }
                }
                else
                {
                    // Without a phone the payment stays on the order, and a receipt with a QR of
                    // the pay link is printed instead.
                    PluginContext.Operations.AddNotificationMessage($"Оплата применена без номера телефона.", TimeSpan.FromSeconds(5));

                    string header = $"Для заказа номер телефона не был указан.";
                    string qrValue = PluginContext.MerchantClient.GetPayLink(paymentItem.Sum, paymentItem.Id.ToString());

                    // Print markup: a left-aligned block with the header, an np element, a caption
                    // and the QR element built from the link.
                    var element = new XElement("left",
                        new XElement("split", header),
                        new XElement("np"),
                        new XElement("split", $"QR code для оплаты:"),
                        qrValue.GetQrCode());

                    PluginContext.Operations.Print(element);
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
                Serilog.Log.Error(ex, ex.Message);
                throw new PaymentActionFailedException(ex.Message);
            }
        }

        public bool OnPreliminaryPaymentEditing(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            return false;
        }

        /// <summary>
        /// Emergency cancellation does nothing here; no Click reversal is requested.
        /// </summary>
        public void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
        }

        public void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
        {
        }

        /// <summary>
        /// orderId.Value throws when orderId is null, before the try block, so that error is not
        /// wrapped as a payment failure. The Click payment id is read from the data that
        /// CheckClickPay stores under the payment type id once the payment is confirmed.
        /// </summary>
        public void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            var order = PluginContext.Operations.GetOrderById(orderId.Value);
            var data = order.GetExternalData<ClickPaymentCustomData>(paymentTypeId.ToString());

            try
            {
                // With no stored data there is no payment id to reverse, so the return fails rather
                // than reporting a refund that was not made.
                if (data == null)
                {
                    throw new PaymentActionFailedException("Не удалось выполнить возврат средств, повторите запрос позже.");
                }

                // A false result from the reversal call becomes the same failure as missing data,
                // so a return is never reported as done without a confirmed reversal.
                bool isReversed = PluginContext.MerchantClient.PaymentReversal(data.PaymentId);
                if (isReversed)
                {                    
                    return;
                }
                else
                {
                    throw new PaymentActionFailedException("Не удалось выполнить возврат средств, повторите запрос позже.");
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
                Serilog.Log.Error(ex, ex.Message);
                throw new PaymentActionFailedException(ex.Message);
            }
        }

        /// <summary>
        /// Returns false for every input, and PaySilently below does nothing.
        /// </summary>
        public bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context)
        {
            return false;
        }

        public void Pay(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            try
            {
                // Defaults to cancellation. Only the success callback clears it, so closing the
                // view any other way cancels the payment.
                Exception innerException = new PaymentActionCancelledException();
                
                // The QR encodes the same pay link used for printing, built from the item's sum
                // with its id as the reference.
                string qrValue = PluginContext.MerchantClient.GetPayLink(paymentItem.Sum, paymentItem.Id.ToString());
                string description = "Отсканируйте QR-код для\u00A0оплаты Click";

                // Assigned in the open callback on the view's thread, and read by the other
                // callbacks and by the closing task. It stays null when no second screen is found
                // or opening fails.
                GuestQrCodeView guestQrCodeView = null;

                PluginContext.ViewSession.ShowView(() =>
                {
                    return WaitPayView.Generator(
                       "CLICK", "Ожидание оплаты гостя",
                       (view) =>
                       {
                           // Dispatcher.Invoke runs the window work on the view's UI thread, where
                           // WPF objects must be created and used.
                           view.Dispatcher.Invoke(() =>
                           {
                               try
                               {
                                   // Any non-primary screen is taken as the guest display.
                                   var guestScreen = ScreenHelper.GetScreen(x => !x.Primary);
                                   if (guestScreen != null)
                                   {
                                       guestQrCodeView = GuestQrCodeView.Generator() as GuestQrCodeView;

                                       guestQrCodeView.Show();
                                       // The guest sees the QR in a waiting state until a callback
                                       // switches it to paid or cancelled.
                                       guestQrCodeView.Model.SetNormalState("ОЖИДАЕТ ОПЛАТЫ", description, qrValue);
                                   }
                                   else
                                   {
                                       Serilog.Log.Information("There is no guest screen, a second monitor is required to display the QR-code");
                                   }
                               }
                               catch(Exception ex)
                               {
                                   // A failure to open the guest window is only logged, and the
                                   // payment wait goes on.
                                   Serilog.Log.Information("Гостевое окно не удалось вывести: {ErrorMEssage}", ex.Message);
                               }
                           });
                       },
                       () =>
                       {
                           innerException = null;

                           guestQrCodeView?.Dispatcher.Invoke(() =>
                           {
                               guestQrCodeView?.Model.SetSuccessState("ОПЛАЧЕНО", description, qrValue);
                           });

                           PluginContext.ViewSession.Close();
                       },
                       () =>
                       {
                           innerException = new PaymentActionCancelledException();

                           guestQrCodeView?.Dispatcher.Invoke(() =>
                           {
                               guestQrCodeView?.Model.SetFailState("ОТМЕНА", description, qrValue);
                           });

                           PluginContext.ViewSession.Close();
                       },
                       () => paymentItem.CheckClickPay(order, PluginContext.Operations)
                   );
                });

                // Closes the guest window about two seconds later on a background task, so the
                // final state stays visible briefly without delaying Pay's return.
                Task.Run(() =>
                {
                    Thread.Sleep(TimeSpan.FromSeconds(2));
                    guestQrCodeView?.Dispatcher.Invoke(() =>
                    {
                        guestQrCodeView?.Close();
                    });
                });

                // By now a callback has closed the view; unless the success callback ran, a
                // cancellation is thrown.
                if (innerException != null)
                {
                    throw innerException;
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
                Serilog.Log.Error(ex, ex.Message);                
                throw new PaymentActionFailedException(ex.Message);
            }
        }

        /// <summary>
        /// Does nothing for returns without an order.
        /// </summary>
        public void ReturnPaymentWithoutOrder(decimal sum, Guid? orderId, Guid paymentTypeId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager)
        {
        }

        public void PaySilently(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
        {
        }
    }
}
