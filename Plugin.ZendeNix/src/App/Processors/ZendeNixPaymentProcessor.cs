using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using Awesome.Iiko.ViewSession.Helpers;
using Clients.ZendeNix.Enums;
using Clients.ZendeNix.Models;
using Clients.ZendeNix.Payment;
using Resto.Front.Api;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Security;
using Newtonsoft.Json;
using Plugin.ZendeNix.App.Extensions;
using Plugin.ZendeNix.App.Models;
using Serilog;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using Plugin.ZendeNix.App.Wpf.Views;
using Resto.Front.Api.Data.Payments;

namespace Plugin.ZendeNix.App.Processors
{
    /// <inheritdoc />
    /// <summary>
    /// Класс обработки оплаты по QR-коду
    /// </summary>
    public sealed class ZendeNixPaymentProcessor : MarshalByRefObject, IExternalPaymentProcessor
    {
        /// <summary>
        /// Ключ платежной системы. 
        /// Уникальный идентификатор, по которому iikoFront будет находить ProcessorData при получении данных от платежного процессора.
        /// Назначается разработчиком интеграции.
        /// </summary>
        public string PaymentSystemKey => "zendenix_key";

        /// <summary>
        /// Наименование платежной системы
        /// </summary>
        public string PaymentSystemName => "ZendeNix";

        /// <summary>
        /// Отключает ограничение времени жизни удалённого объекта
        /// </summary>
        /// <returns></returns>
        public override object InitializeLifetimeService()
        {
            // Returning null keeps the remoted processor alive for as long as the front end holds
            // it.
            return null;
        }

        /// <summary>
        /// Регистрация плагина платежной системы
        /// </summary>
        public static IDisposable Register()
        {
            // Stays null if registration fails; Main pushes that null onto the subscription stack.
            IDisposable subscription = null;
            try
            {
                // The processor is registered once at startup; registration can throw a
                // LicenseRestrictionException.
                subscription = PluginContext.Operations.RegisterPaymentSystem(new ZendeNixPaymentProcessor(), false);
                Log.Information("{PaymentProcessorName} was registered.", nameof(ZendeNixPaymentProcessor));
            }
            catch (LicenseRestrictionException e)
            {
                Log.Error(e, "{PaymentProcessorName} wasn't registered.", nameof(ZendeNixPaymentProcessor));
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }

            return subscription;
        }

        /// <summary>
        /// Реализация метода получения данных от клиента.
        /// В течение этого метода указанному пользовательскому типу оплаты
        /// необходимо сгенерировать полные данные для совершения оплаты или выбросить PaymentActionFailedException, если что-то пошло не так.
        /// По окончании метода будет предпринята попытка вызвать метод Pay, что приведет к фактическому совершению оплаты.
        /// Может вызываться более одного раза для одной и той же транзакции, при получении ошибки оплаты.
        /// Метод может отсутствовать. В этом случае платежная сумма отправляется сразу на платежный терминал
        /// </summary>
        /// <param name="orderId">Идентификатор оплачиваемого заказа</param>
        /// <param name="paymentTypeId">Идентификатор типа оплаты</param>
        /// <param name="cashier">Кассир, производящий оплату</param>
        /// <param name="printer">Принтер чеков</param>
        /// <param name="viewManager">Менеджер визуализации</param>
        /// <param name="context">Контекст данных транзакции оплаты</param>
        public void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            try
            {
                // The guest-screen view is started in the background so data collection does not
                // wait for it; failures are only logged.
                Task.Run(() =>
                {
                    try
                    {
                        // The guest view is shown only when a non-primary screen exists.
                        var screen = ScreenHelper.GetScreen(item => !item.Primary);
                        if (screen != null)
                        {
                            PluginContext.ViewControllerSecond.ShowView(() =>
                                BlackGuestPopupView.Generator()
                            );
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Information("При попытке отобразить qr-code произошел сбой: {ExMessage}", ex.Message);
                    }
                });
                
                var order = PluginContext.Operations.GetOrderById(orderId);
                // A missing order counts as a zero sum, so the coverage check below rejects it.
                var orderSum = order?.ResultSum ?? decimal.Zero;
                var processedPaymentsSum = order?.ProcessedPaymentsSum ?? decimal.Zero;
                
                // Rejects orders that are already fully paid, for example ResultSum 500 with 500
                // already processed.
                if (orderSum - processedPaymentsSum <= 0)
                    throw new PaymentActionFailedException("Заказ уже полностью покрыт платежами.");

                var customData = context.GetCustomData();
                var paymentData = customData?.GetObjectFromJson<ZendeNixPaymentDataContext>();

                // On the first call there is no state yet, so an unpaid state is stored. Repeat
                // calls after a payment error keep the state already stored.
                if (paymentData is null)
                {
                    paymentData = new ZendeNixPaymentDataContext
                    {
                        IsPaid = false,
                        IsOffline = false,
                        SaleToken = null
                    };
                    context.SetCustomData(paymentData.ToJson(Formatting.Indented));
                }

                // A payment that is already confirmed, whether automatically or manually, needs no
                // more data.
                if (paymentData.IsOffline) 
                    return;
                if (paymentData.IsPaid) 
                    return;
                         
                Log.Information("Оплата ZendeNix добавлена из редактора оплаты или предоплаты");    
            }
            catch (PaymentActionCancelledException)
            {
                // Cancel and failure exceptions pass through unchanged; any other exception is
                // wrapped so the front end gets a PaymentActionFailedException.
                throw;
            }
            catch (PaymentActionFailedException)
            {
                throw;
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
                throw new PaymentActionFailedException(e.Message);
            }
        }

        /// <summary>
        /// Выполняет возврат указанной суммы платежным системам/терминалам 
        /// </summary>
        /// <param name="sum">Сумма заказа</param>
        /// <param name="orderId">Идентификатор оплачиваемого заказа</param>
        /// <param name="paymentTypeId">Идентификатор типа оплаты</param>
        /// <param name="transactionId">Идентификатор данной транзакции</param>
        /// <param name="pointOfSale">Рабочая станция</param>
        /// <param name="cashier">Кассир возвращающий средства</param>
        /// <param name="printer">Принтер</param>
        /// <param name="viewManager">Менеджер визуализации</param>
        /// <param name="context">Контекст данных транзакции оплаты</param>
        public void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            ReturnResponse result = null;
            try
            {
                // A zero or negative refund is logged and skipped without calling the service.
                if (sum <= decimal.Zero)
                {
                    Log.Warning("Обрабатывается возврат с нулевой суммой.");
                    return;
                }
                
                // Throws if the stored data is missing or unreadable; the general handler below
                // turns it into a refund failure.
                var paymentData = JsonConvert.DeserializeObject<ZendeNixPaymentDataContext>(context.GetCustomData());
                paymentData.ResultSum = sum;

                // The refund uses the sale token saved when the payment was confirmed.
                result = PluginContext.PaymentClient.Return(paymentData.SaleToken);
                if (result is null)
                    throw new PaymentActionFailedException("Нет доступа к ZendeNix. Возврат средств неудается выполнить.");
                if (result.Code != ResponseCode.Ok)
                {
                    // A transaction that is already refunded counts as success, so repeating a
                    // refund does not block the cancellation.
                    if (result.CodeError == ResponseCodeError.OperationInReturnStatus)
                    {
                        Log.Information("Операция уже в статусе возврата.");
                        try
                        {
                            Log.Information("Cancel {HostTerminalId} {HostTerminalName} {SaleToken} {Tag}", PluginContext.Operations.GetHostTerminal().Id, PluginContext.Operations.GetHostTerminal().Name, paymentData.SaleToken, "Cancel");
                        }
                        catch (Exception e)
                        {
                            Log.Error(e, "Не удалось отправить статистический лог из-за ошибки: {ErrorMessage}", e.Message);
                        }
                        return;
                    }

                    // A transaction the service does not know is also treated as done. Manual
                    // payments may have no record there.
                    if (result.CodeError == ResponseCodeError.OperationNotFound)
                    {
                        Log.Information("Операция не найдена.");
                        try
                        {
                            Log.Information("Cancel {@HostTerminalId} {@HostTerminalName} {@SaleToken} {@Tag}", PluginContext.Operations.GetHostTerminal().Id, PluginContext.Operations.GetHostTerminal().Name, paymentData.SaleToken, "Cancel");
                        }
                        catch (Exception e)
                        {
                            Log.Error(e, "Не удалось отправить статистический лог из-за ошибки: {ErrorMessage}", e.Message);
                        }
                        return;
                    }

                    throw new PaymentActionFailedException("Нет доступа к ZendeNix. Возврат средств неудается выполнить.");
                }

                Log.Information("Возврат средств: {@ZendeNixPaymentDataContext}", paymentData);
            }
            catch (PaymentActionFailedException e)
            {
                // The service response is logged together with the failure. It is null if the call
                // itself failed.
                Log.Error("Возврат средств неудается выполнить. {ErrorMessage}: {@ZendeNixReturnResponse}", e.Message, result);
                throw;
            }
            catch (Exception e)
            {
                // Unexpected exceptions fail the refund, so the front end does not record it as
                // done.
                Log.Error(e, "Не удалось корректно провести операцию возврата средств из-за ошибки: {ErrorMEssage}", e.Message);
                throw new PaymentActionFailedException("Не удалось выполнить возврат средств ZendeNix. Попробуйте повторно.");
            }
        }

        /// <summary>
        /// Метод вызывается после добавления оплаты в заказ.
        /// (метод действует только для оплат редактируемых до закрытия заказа)
        /// </summary>
        /// <param name="order">заказ</param>
        /// <param name="paymentItem">оплата</param>
        /// <param name="cashier">Кассир, производящий оплату</param>
        /// <param name="operationService">Реализация интерфейса для выполнения различных операций</param>
        /// <param name="printer">Принтер чеков</param>
        /// <param name="viewManager">Менеджер визуализации</param>
        /// <param name="context">Контекст данных транзакции оплаты</param>
        public void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer,IViewManager viewManager, IPaymentDataContext context)
        {
        }

        /// <summary>
        /// Выполняет оплату бесшумно (без использования механизмов визуализации передаваемых в метод элементов управления).
        /// Если платежная система не поддерживает оплату по данному протоколу, то данный метод вызываться не будет
        /// </summary>
        /// <param name="sum">Сумма к оплате</param>
        /// <param name="orderId">Идентификатор оплачиваемого заказа</param>
        /// <param name="paymentTypeId">Идентификатор типа оплаты</param>
        /// <param name="transactionId">Идентификатор данной транзакции</param>
        /// <param name="pointOfSale">Рабочая станция</param>
        /// <param name="cashier">Кассир, производящий оплату</param>
        /// <param name="printer">Принтер чеков</param>
        /// <param name="context">Контекст данных транзакции оплаты (для обработки полученных ошибок)</param>
        public void PaySilently(decimal sum, Guid orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
        {
            // The current payment state is saved as rollback data so that later cancellations can
            // read it.
            context.SetRollbackData(context.GetCustomData());
        }

        /// <summary>
        /// Реализация метода оплаты заказа.
        /// Значение платежной транзакции (суммы) МОЖЕТ отличаться от суммы заказа.
        /// </summary>
        /// <param name="sum">Сумма к оплате</param>
        /// <param name="order">Оплачиваемый заказ</param>
        /// <param name="paymentTypeId">Идентификатор типа оплаты</param>
        /// <param name="transactionId">Идентификатор данной транзакции</param>
        /// <param name="pointOfSale">Рабочая станция</param>
        /// <param name="cashier">Кассир, производящий оплату</param>
        /// <param name="printer">Принтер чеков</param>
        /// <param name="viewManager">Менеджер визуализации</param>
        /// <param name="context">Контекст данных транзакции оплаты</param>
        public void Pay(decimal sum, IOrder order, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            try
            {
                if (sum <= decimal.Zero)
                {
                    // A zero or negative sum is accepted without showing the popup.
                    Log.Warning("Обрабатывается оплата с нулевой суммой. Оплаты в заказе {@Payments}", order.Payments);
                    return;
                }

                viewManager.ChangeProgressBarMessage("Пожалуйста, подождите");
                
                // The state stored by CollectData; the popup callbacks below change it in place.
                var zendeNixPaymentDataContext = JsonConvert.DeserializeObject<ZendeNixPaymentDataContext>(context.GetCustomData());

                bool cancel = false;
                try
                {
                    // ShowView blocks until the popup closes. The callbacks run before it returns,
                    // so the flags are set when they are checked below.
                    PluginContext.ViewController.ShowView(() => WaitPaymentPopupView.Generator(
                        order,
                        sum,
                        pointOfSale,
                        operationService,
                        viewManager,
                        () =>
                        {
                            cancel = true;
                        },
                        ( (price, saleToken) =>  {
                            zendeNixPaymentDataContext.IsPaid = true;

                            // Automatic confirmation: the payment service reported the sale, so
                            // the state is not offline.
                            zendeNixPaymentDataContext.IsOffline = false;
                            zendeNixPaymentDataContext.SaleToken = saleToken;
                            zendeNixPaymentDataContext.ResultSum = sum;
                            context.SetInfoForReports("Подтверждена в автоматическом режиме", "Подтверждена в автоматическом режиме");
                            Log.Information("{@ZendeNixPaymentDataContext}", zendeNixPaymentDataContext);
                        }),
                        ( (price, saleToken) =>  {
                            zendeNixPaymentDataContext.IsPaid = true;
                            
                            // Manual confirmation is marked offline, so a repeat CollectData
                            // returns early.
                            zendeNixPaymentDataContext.IsOffline = true;
                            zendeNixPaymentDataContext.SaleToken = saleToken;
                            zendeNixPaymentDataContext.ResultSum = sum;
                            context.SetInfoForReports("Подтверждена в ручном режиме", "Подтверждена в ручном режиме");
                            Log.Information("{@ZendeNixPaymentDataContext}", zendeNixPaymentDataContext);
                        })
                        )
                    );
                }
                catch (Exception e)
                {
                    Log.Error(e, e.Message);
                    // A popup failure is treated as a cancellation, not a payment failure.
                    cancel = true;
                }
                finally
                {
                    // The state is saved even on cancel or error, so a confirmed payment is not
                    // lost.
                    context.SetCustomData(JsonConvert.SerializeObject(zendeNixPaymentDataContext));
                }

                if (cancel)
                    throw new PaymentActionCancelledException();

                // If the popup closed with neither a confirmation nor a cancel, the payment fails.
                if (!zendeNixPaymentDataContext.IsPaid)
                {
                    Log.Information("Был совершен не корректный выход из попапа оплаты ZendeNix");
                    throw new PaymentActionFailedException("Заказ не был оплачен.");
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
            catch (Exception e)
            {
                Log.Error(e, e.Message);
                throw new PaymentActionFailedException("Не удалось провести оплату ZendeNix. Попробуйте повторно либо удалите тип оплаты из заказа.");
            }
            finally
            {
                // Runs on every exit path, so the rollback data always matches the last saved
                // state.
                context.SetRollbackData(context.GetCustomData());
            }
        }

        /// <summary>
        /// Сделана ли полностью оплата счета в платежной системе. Позволяет отменить попап оплаты в случаях скрытия iikoFront
        /// </summary>
        /// <param name="sum">Сумма к оплате</param>
        /// <param name="orderId">Идентификатор оплачиваемого заказа</param>
        /// <param name="paymentTypeId">Идентификатор типа оплаты</param>
        /// <param name="context">Текущее состояние оплаты</param>
        public bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context)
        {
            try
            {
                var zendeNixPaymentDataContext = JsonConvert.DeserializeObject<ZendeNixPaymentDataContext>(context.GetCustomData());
                // Reports whether a silent payment is possible from the stored IsPaid flag.
                // Unreadable data throws after logging.
                return zendeNixPaymentDataContext.IsPaid;
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Выполняет аварийную отмену для указанной суммы платежной системе или на платежном терминале бесшумно
        /// (без использования механизмов визуализации передаваемых в метод элементов управления).
        /// Если платежная система не поддерживает оплату по данному протоколу, то данный метод вызываться не будет
        /// </summary>
        /// <param name="sum">Сумма оплаты</param>
        /// <param name="orderId">Идентификатор оплачиваемого заказа</param>
        /// <param name="paymentTypeId">Идентификатор типа оплаты</param>
        /// <param name="transactionId">Идентификатор данной транзакции</param>
        /// <param name="pointOfSale">Рабочая станция</param>
        /// <param name="cashier">Кассир, отменяющий платеж</param>
        /// <param name="printer">Принтер чеков. Может использоваться для печати чека аварийной отмены платежа</param>
        /// <param name="context">Контекст данных транзакции оплаты</param>
        public void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
        {
        }

        /// <summary>
        /// Метод, вызываемый при вызове внесения от клиента в модуле "Касса".
        /// Для получения данных от клиента необходимо использовать выделенный визуальный контейнер (selectedView)
        /// В течение этого метода указанному пользовательскому типу оплаты необходимо передать данные в платежную систему или терминал оплаты.
        /// </summary>
        /// <param name="sum">Сумма заказа</param>
        /// <param name="paymentTypeId">Идентификатор типа оплаты</param>
        /// <param name="pointOfSale">Рабочая станция, с которой осуществляется вызов операции внесения</param>
        /// <param name="cashier">Кассир, производящий операцию внесения</param>
        /// <param name="printer">Принтер чеков</param>
        /// <param name="viewManager">Менеджер визуализации</param>
        public void ReturnPaymentWithoutOrder(decimal sum, Guid paymentTypeId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager)
        {
        }

        /// <summary>
        /// Данный метод обработки платежной системы вызывается при любом изменении суммы платежа
        /// </summary>
        /// <param name="order">заказ</param>
        /// <param name="paymentItem">платеж</param>
        /// <param name="cashier">Кассир, производящий оплату</param>
        /// <param name="operationService">Реализация интерфейса для выполнения различных операций</param>
        /// /// <param name="printer">Принтер чеков</param>
        /// /// <param name="viewManager">Менеджер визуализации</param>
        /// /// <param name="context">Контекст данных транзакции оплаты</param>
        public bool OnPreliminaryPaymentEditing(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            // Allows every change to the payment sum.
            return true;
        }

        /// <summary>
        /// Выполняет аварийную отмену для указанной суммы платежной системе или на платежном терминале
        /// </summary>
        /// <param name="sum">Сумма оплаты</param>
        /// <param name="orderId">Идентификатор оплачиваемого заказа</param>
        /// <param name="paymentTypeId">Идентификатор типа оплаты</param>
        /// <param name="transactionId">Идентификатор данной транзакции</param>
        /// <param name="pointOfSale">Рабочая станция</param>
        /// <param name="cashier">Кассир, отменяющий платеж</param>
        /// <param name="printer">Принтер чеков. Может использоваться для печати чека аварийной отмены платежа</param>
        /// <param name="viewManager">Менеджер визуализации</param>
        /// <param name="context">Контекст данных транзакции оплаты</param>
        public void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
        }
    }
}
