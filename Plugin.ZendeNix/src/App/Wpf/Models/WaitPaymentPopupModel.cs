/*
 * Drives one QR payment for an order from a WPF popup. The constructor asks the payment client to
 * create a sale; on success it keeps the token and QR link, arms a one-shot lifetime timer, starts
 * background polling on newer systems and tries to show the QR code on a secondary screen. Five
 * paths compete to finish the payment: the polling loop, the manual check, the cashier's manual
 * confirmation, the cancel action and the lifetime timer. OnPaymentCompleted, the manual
 * confirmation and the cancel each pass TryClose's atomic flag only if no other path has set it
 * first, and then report through a callback before calling OnClose. OnClose disposes the model,
 * clearing the token and callbacks, and closes the windows a second later.
 */
using Awesome.Iiko.ViewSession.Helpers;
using Clients.ZendeNix.Enums;
using Clients.ZendeNix.Models;
using Plugin.ZendeNix.App.Wpf;
using Plugin.ZendeNix.App.Wpf.Base;
using Plugin.ZendeNix.App.Wpf.Enums;
using Plugin.ZendeNix.App.Wpf.ViewModels;
using Plugin.ZendeNix.App.Wpf.Views;
using Polly;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using Timer = System.Timers.Timer;

namespace Plugin.ZendeNix.App.Wpf.Models
{
    public class WaitPaymentPopupModel : BaseModel
    {
        /// <summary>
        /// Sum sent to the payment service and passed to the online and offline callbacks. It is
        /// set once in the constructor, and a value of zero or less only logs a warning.
        /// </summary>
        private readonly decimal Price;

        private string _saleToken;
        private string _paymentQrCodeLink;
        /// <summary>
        /// One-shot lifetime timer, started only after the service accepts the sale. When it
        /// elapses it cancels and refunds through OnPaymentCancel.
        /// </summary>
        private Timer _timerPaymentCancel;
        /// <summary>
        /// Counts up the elapsed waiting time shown in TimerTimeSpan. It ticks once a second on the
        /// UI dispatcher from construction until Dispose stops it.
        /// </summary>
        private DispatcherTimer _timer;
        /// <summary>
        /// Outcome callbacks: the cancel one takes no arguments, and the online and offline ones
        /// get Price and the sale token. Dispose sets all three to null, so each is invoked before
        /// OnClose.
        /// </summary>
        private Action _onCancel;
        private Action<decimal, string> _onOnline;
        private Action<decimal, string> _onOffline;

        private Visibility _manualPaymentButtonVisibility;
        private Visibility _checkPaymentPreloaderVisibility;
        private Visibility _cancelPaymentPreloaderVisibility;
        private TimeSpan _timerTimeSpan;
        private string _popupText;

        /// <summary>
        /// Guest-facing window that holds the QR code. It stays null when no secondary screen is
        /// found, so every use goes through the ?. operator.
        /// </summary>
        private Window _guestPaymentPopupView;
        public new WaitPaymentPopupViewModel ViewModel { get => base.ViewModel as WaitPaymentPopupViewModel; set => base.ViewModel = value; }
        private GuestPaymentPopupView GuestPaymentView => _guestPaymentPopupView as GuestPaymentPopupView;
        /// <summary>
        /// Resolves the cashier-side popup from whatever view the controller currently shows. It is
        /// null when that view is of another type.
        /// </summary>
        private WaitPaymentPopupView WaitPaymentPopupView => PluginContext.ViewController.CurrentView as WaitPaymentPopupView;

        public IOrder Order { get; set; }
        public Resto.Front.Api.Data.Payments.IPaymentItem PaymentItem { get; set; }
        public Resto.Front.Api.Data.Organization.IPointOfSale PointOfSale { get; set; }
        public IOperationService Operation { get; set; }
        public IViewManager ViewManager { get; private set; }

        public Visibility ManualPaymentButtonVisibility
        {
            get => _manualPaymentButtonVisibility;
            set
            {
                _manualPaymentButtonVisibility = value;
                OnPropertyChanged(nameof(ManualPaymentButtonVisibility));
            }
        }

        public Visibility CheckPaymentPreloaderVisibility
        {
            get => _checkPaymentPreloaderVisibility;
            set
            {
                _checkPaymentPreloaderVisibility = value;
                OnPropertyChanged(nameof(CheckPaymentPreloaderVisibility));
            }
        }

        public Visibility CancelPaymentPreloaderVisibility
        {
            get => _cancelPaymentPreloaderVisibility;
            set
            {
                _cancelPaymentPreloaderVisibility = value;
                OnPropertyChanged(nameof(CancelPaymentPreloaderVisibility));
            }
        }

        public TimeSpan TimerTimeSpan
        {
            get => _timerTimeSpan;
            set
            {
                _timerTimeSpan = value;
                OnPropertyChanged(nameof(TimerTimeSpan));
            }
        }

        public string PopupText
        {
            get => _popupText;
            set
            {
                _popupText = value;
                OnPropertyChanged(nameof(PopupText));
            }
        }

        /// <summary>
        /// Backing int for IsClosing, so TryClose can swap it with Interlocked.Exchange; 0 means
        /// open and 1 means closing.
        /// </summary>
        private int _isClosing;
        /// <summary>
        /// The private setter writes plainly, without the atomic test. OnClose uses it to force the
        /// flag on, and OnPaymentCancel uses it to reset the flag after a failure.
        /// </summary>
        public bool IsClosing { get => _isClosing == 1; private set => _isClosing = value ? 1 : 0; }
        public bool IsPaid { get; private set; } = false;
        /// <summary>
        /// Set only when the service returned an Ok code for the sale; OnPaymentCancel asks for a
        /// refund only in that case.
        /// </summary>
        public bool IsCreated { get; private set; } = false;

        /// <summary>
        /// The order of steps matters. The display timer starts first, and the preloaders show
        /// until the service answers. CreatePayment runs last because it may close the model at
        /// once. Any exception while creating the sale invokes the cancel callback and closes the
        /// model.
        /// </summary>
        public WaitPaymentPopupModel(IOrder order, decimal paymentSum, Resto.Front.Api.Data.Organization.IPointOfSale pointOfSale, IOperationService operation, IViewManager viewManager,
            Action onCancel,
            Action<decimal, string> onOnline,
            Action<decimal, string> onOffline)
        {
            _onCancel = onCancel;
            _onOnline = onOnline;
            _onOffline = onOffline;
            CreateTimer();

            Order = order;
            PointOfSale = pointOfSale;
            Operation = operation;
            ViewManager = viewManager;

            // Both preloaders stay visible until CreatePayment gets an Ok response and hides them;
            // on any other outcome the model closes with them still shown.
            CheckPaymentPreloaderVisibility = Visibility.Visible;
            CancelPaymentPreloaderVisibility = Visibility.Visible;
            ManualPaymentButtonVisibility = PluginContext.ZendeNixConfig.ManualPayment ? Visibility.Visible : Visibility.Collapsed;

            Price = paymentSum;

            if (Price <= 0M)
            {
                Log.Warning("Pending payment started with zero price or no added payment");
            }

            try
            {
                CreatePayment();
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
                _onCancel?.Invoke();
                OnClose();
            }
        }

        /// <summary>
        /// Adds one second per tick, so after 90 ticks TimerTimeSpan holds 1 minute 30 seconds. It
        /// measures the elapsed wait, not the remaining lifetime.
        /// </summary>
        private void TimerTick(object sender, EventArgs e)
        {
            TimerTimeSpan = TimerTimeSpan.Add(TimeSpan.FromSeconds(1));
        }

        private void CreateTimer()
        {
            _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            _timer.Tick += TimerTick;
            // The backing field is set directly, so no change notification is raised for the
            // starting zero.
            _timerTimeSpan = TimeSpan.Zero;
            _timer.Start();
        }

        /// <summary>
        /// Builds the line list sent with the sale. A service line counts as one unit at its price,
        /// and a product line keeps its own amount and price. Any other line type gets an empty
        /// title. The filter drops every line with an empty title, including named types whose
        /// product or service has no name. If reading the order throws, the list is empty and the
        /// sale is still created.
        /// </summary>
        private List<OrderItem> GetItemsFromOrder(IOrder order)
        {
            var items = new List<OrderItem>();

            try
            {
                items = order.Items
                    .Select(item =>
                    {
                        if (item is IOrderServiceItem itemService)
                        {
                            return new OrderItem()
                            {
                                Amount = 1,
                                Price = itemService.Price,
                                Title = itemService.Service?.Name ?? string.Empty
                            };
                        }
                        else if (item is IOrderProductItem itemProduct)
                        {
                            return new OrderItem()
                            {
                                Amount = itemProduct.Amount,
                                Price = itemProduct.Price,
                                Title = itemProduct.Product?.Name ?? string.Empty
                            };
                        }
                        else if (item is IOrderCompoundItem itemCompound)
                        {
                            // A compound line's price is the sum of its components and the
                            // modifiers chosen for it; for example, components 100 and 50 plus
                            // modifiers 20 give 170. Modifiers only offered are not counted.
                            var compoundPrice = itemCompound.PrimaryComponent?.Price ?? 0M;
                            compoundPrice += itemCompound.SecondaryComponent?.Price ?? 0M;

                            compoundPrice += itemCompound.CommonModifiers?.Sum(modifier => modifier.ResultSum) ?? 0M;
                            compoundPrice += itemCompound.PrimaryComponent?.Modifiers?.Sum(modifier => modifier.ResultSum) ?? 0M;
                            compoundPrice += itemCompound.SecondaryComponent?.Modifiers?.Sum(modifier => modifier.ResultSum) ?? 0M;

                            return new OrderItem()
                            {
                                Amount = itemCompound.Amount,
                                Price = compoundPrice,
                                Title = (itemCompound.PrimaryComponent?.Product?.Name ?? string.Empty)
                            };
                        }
                        else
                        {
                            return new OrderItem() { Title = string.Empty };
                        }
                    })
                    .Where(item => item.Title != string.Empty)
                    .ToList();
            }
            catch (Exception ex)
            {
                items = new List<OrderItem>();
                Log.Error(ex, ex.Message);
            }

            return items;
        }

        /// <summary>
        /// Has three outcomes. No response shows an error for 15 seconds and cancels. An Ok code
        /// stores the token and link, arms the lifetime timer, may start polling and shows the
        /// guest view. Any other code cancels the payment, with an error message only when
        /// CodeError is set.
        /// </summary>
        private void CreatePayment()
        {
            var items = GetItemsFromOrder(Order);
            var response = PluginContext.PaymentClient.Create(Price, items);

            if (response == null)
            {
                Log.Information("Нет доступа к сервису ZendeNix");

                Operation.AddErrorMessage(
                    "Не удалось получить доступ к ZendeNix. Попробуйте повторить оплату или предложите другой способ",
                    "FpsPlugin",
                    TimeSpan.FromSeconds(15));

                _onCancel?.Invoke();
                OnClose();

                return;
            }

            if (response.Code == ResponseCode.Ok)
            {
                IsCreated = true;

                // A lifetime of zero or fewer seconds makes the System.Timers.Timer constructor
                // throw. That exception reaches the constructor's catch, which cancels and closes
                // the model.
                StartTimerPaymentCancel();

                _saleToken = response.SaleToken;
                _paymentQrCodeLink = response.QrKey;

                CheckPaymentPreloaderVisibility = Visibility.Collapsed;
                CancelPaymentPreloaderVisibility = Visibility.Collapsed;

                var windowsVersion = Environment.OSVersion.Version;

                Log.Information("[OS version] minor: {minor}, major: {major}", windowsVersion.Minor, windowsVersion.Major);

                // On systems older than 6.2 no polling is started and the payment can only be
                // confirmed with the manual check button.
                if (windowsVersion.Major < 6 || (windowsVersion.Major == 6 && windowsVersion.Minor < 2))
                {
                    PopupText = "Автоматическая проверка платежа недоступна, используйте\n кнопку \"Проверить статус оплаты\"";
                }
                else
                {
                    PopupText = "Если ожидание статуса оплаты происходит длительное время, пожалуйста, нажмите на\nкнопку \"Проверить статус оплаты\".";

                    // Retries while the check returns no response or a Result that is not true,
                    // and the model is neither paid nor closing. Up to 150 retries, five seconds
                    // apart, give about 12.5 minutes of waiting plus call time, for 151 calls in
                    // all.
                    var policy = Policy
                        .HandleResult<CheckPaymentResponse>(response => (response == null || response.Result != true) && !IsPaid && !IsClosing)
                        .WaitAndRetryAsync(
                            150,
                            retryAttempt => TimeSpan.FromSeconds(5),
                            (restResponse, timeSpan, retryNumber, context) =>
                            {
                                Log.Information("Автоматически подтвердить оплату не удалось. Ожидание {TimeSpan} с. перед повторением. Номер попытки {RetryNumber}", timeSpan, retryNumber);
                            }
                        );

                    var timeout = Policy
                        .TimeoutAsync(TimeSpan.FromMinutes(10));

                    // The returned task is not awaited, so polling runs in the background and
                    // CreatePayment goes straight on to show the guest view.
                    policy
                        .ExecuteAsync(
                            () =>
                            {
                                return Task.Run(() =>
                                {
                                    try
                                    {
                                        // Returns null once the model is closing. With IsClosing
                                        // set, null fails the retry predicate, so the loop ends
                                        // without another call to the service.
                                        if (IsPaid || IsClosing) { return null; }

                                        var result = PluginContext.PaymentClient.CheckPayment(_saleToken);

                                        if (result?.Result == true)
                                        {
                                            // Runs on a pool thread. TryClose inside
                                            // OnPaymentCompleted decides whether this poll or
                                            // another path reports the payment.
                                            OnPaymentCompleted();
                                        }

                                        return result;
                                    }
                                    catch (Exception ex)
                                    {
                                        // The exception becomes a NotConnect response with Result
                                        // false, which the result-only retry predicate keeps
                                        // polling on. An exception left unconverted would
                                        // propagate out of the policy and end it.
                                        Log.Error(ex, "При подтверждении платежа произошел сбой: {ExMessage}", ex.Message);

                                        return new CheckPaymentResponse()
                                        {
                                            Code = ResponseCode.NotConnect,
                                            CodeError = ResponseCodeError.None,
                                            Error = ex.Message,
                                            Result = false
                                        };
                                    }
                                });
                            }
                        );
                }
                // Called in both OS branches, so the QR code is shown even when automatic polling
                // is off.
                ShowGuestPaymentView();
            }
            else if (response.CodeError != ResponseCodeError.None)
            {
                Log.Information("Ошибка ZendeNix: [{RespCodeError}] {RespError}", (int)response.CodeError, response.Error);

                Operation.AddErrorMessage(
                    $"Ошибка ZendeNix: [{(int)response.CodeError}] {response.Error}",
                    "FpsPlugin"
                );
                _onCancel?.Invoke();
                OnClose();
            }
            else
            {
                _onCancel?.Invoke();
                OnClose();
            }
        }

        public void OnPaymentCompleted()
        {
            // IsClosing is set atomically before the callbacks; only the first of the polling
            // loop, a manual check and a cancel goes on, so a payment is not reported twice or
            // both reported and refunded.
            if (!TryClose()) { return; }

            GuestPaymentView?.Dispatcher.Invoke(() =>
            {
                GuestPaymentView?.DataContext.Model.ShowGratitude();
            });

            Log.Information("Платеж успешно проведен для заказа №{OrderNumber}", Order.Number);

            Operation.AddNotificationMessage(
                "Оплата через ZendeNix завершена успешно",
                "FpsPlugin",
                TimeSpan.FromSeconds(15)
            );

            // The callback runs before OnClose because Dispose sets it and the sale token to null.
            _onOnline?.Invoke(Price, _saleToken);

            OnClose();
        }

        public void OnOfflinePaymentCompleted()
        {
            // The cashier popup is minimized while the yes/no prompt is up. It is maximized again
            // afterwards on every path, including when the cashier answers no.
            WaitPaymentPopupView.WindowState = WindowState.Minimized;

            // TryClose runs only after a yes, so declining leaves the payment open. If another
            // path has already closed the payment, nothing is reported.
            if (ViewManager.ShowYesNoPopup("", $"Вы уверены\nчто хотите подтвердить оплату в ручном режиме?") && TryClose())
            {
                GuestPaymentView?.Dispatcher.Invoke(() =>
                {
                    GuestPaymentView?.DataContext.Model.ShowGratitude();
                });

                Log.Information($"Платеж успешно проведен в офлайн режиме для заказа №{Order.Number}");

                Operation.AddNotificationMessage(
                    "Оплата через ZendeNix завершена в офлайн режиме",
                    "FpsPlugin",
                    TimeSpan.FromSeconds(15)
                );

                // Invoked before OnClose for the same reason as in OnPaymentCompleted: Dispose
                // clears the callback and the token.
                _onOffline?.Invoke(Price, _saleToken);

                OnClose();
            }

            WaitPaymentPopupView.WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// Also reached from the lifetime timer's Elapsed event, which runs on a thread-pool
        /// thread, not the UI thread.
        /// </summary>
        public void OnPaymentCancel()
        {
            try
            {
                // A quick early exit; the atomic decision is made by TryClose below.
                if (IsClosing) { return; }

                // Without a token there is nothing to refund, so the popup stays open and the
                // closing flag is not claimed.
                if (string.IsNullOrWhiteSpace(_saleToken))
                {
                    PluginContext.Operations.AddErrorMessage("Не удалось получить идентификатор оплаты", "FpsPlugin", TimeSpan.FromSeconds(10));
                    Log.Error("Не удалось получить SaleToken");
                    return;
                }

                // IsClosing is set atomically before the refund starts so the polling loop stops
                // and a payment completed meanwhile is not refunded. If anything below throws, the
                // catch resets it so the cashier can try again.
                if (!TryClose()) { return; }

                CancelPaymentPreloaderVisibility = Visibility.Visible;
                GuestPaymentView?.Dispatcher.Invoke(() =>
                {
                    GuestPaymentView?.DataContext?.Model?.ShowCancel();
                });

                // Only a sale the service accepted is refunded. The refund calls run in the
                // background, and their errors are only logged, not shown.
                if (IsCreated == true)
                {
                    Log.Information("Платеж отменен для заказа №{OrderNumber}", Order?.Number);

                    Operation?.AddNotificationMessage(
                        "Оплата через ZendeNix была отменена",
                        "FpsPlugin",
                        TimeSpan.FromSeconds(15)
                    );

                    // The token is copied before the task starts because OnClose below runs Dispose,
                    // which sets _saleToken to null, possibly before the task runs.
                    var saleToken = _saleToken;
                    Task.Run(() =>
                    {
                        try
                        {
                            // Cancel runs before Return for the copied token; because both calls
                            // share one try block, a throwing Cancel skips Return.
                            PluginContext.PaymentClient.Cancel();

                            PluginContext.PaymentClient.Return(saleToken);
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex, ex.Message);
                        }
                    });
                }

                // The cancel callback runs even when no sale was created, as long as a token
                // exists.
                _onCancel?.Invoke();
                OnClose();
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
                IsClosing = false;
                CancelPaymentPreloaderVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Sets IsClosing and tells whether this call is the one that set it.
        /// </summary>
        private bool TryClose() => Interlocked.Exchange(ref _isClosing, 1) == 0;

        /// <summary>
        /// Sets IsClosing without the atomic test, so callers that never went through TryClose can
        /// still close directly. Dispose runs on the caller's thread. The windows are closed from a
        /// pool thread after a one-second pause, so OnClose returns at once. Dispose does not clear
        /// ViewModel, so its window can still be reached here.
        /// </summary>
        public void OnClose()
        {
            IsClosing = true;
            try
            {
                Dispose();
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
            finally
            {
                Task.Run(() =>
                {
                    try
                    {
                        Thread.Sleep(TimeSpan.FromSeconds(1));
                        PluginContext.ViewControllerSecond.Close();
                        // The popup window is closed through its own dispatcher, because a WPF
                        // window may only be touched on the thread that owns it.
                        ViewModel?.Window?.Dispatcher?.Invoke(() =>
                        {
                            ViewModel?.Window?.Close();
                        });
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, ex.Message);
                    }
                });
            }
        }

        /// <summary>
        /// Declared async void, so callers cannot await it, and every failure is caught and logged.
        /// The preloader is shown first. The finally hides it five seconds later on every path,
        /// including the early returns.
        /// </summary>
        public async void OnCheckPayment()
        {
            try
            {
                Log.Information("Вызвана проверка статуса оплаты");

                CheckPaymentPreloaderVisibility = Visibility.Visible;

                if (IsClosing || IsPaid) { return; }

                if (string.IsNullOrWhiteSpace(_saleToken))
                {
                    PluginContext.Operations.AddErrorMessage("Не удалось получить идентификатор оплаты", "FpsPlugin", TimeSpan.FromSeconds(10));
                    Log.Error("Не удалось получить SaleToken");
                    return;
                }

                // The blocking check runs on the thread pool. After the await, the rest of the
                // method continues on the captured context.
                var result = await Task.Run(() => PluginContext.PaymentClient.CheckPayment(_saleToken));

                // NotConnect is checked first so the cashier is asked to cancel and refund instead
                // of being told the payment is pending.
                if (result != null && result.Code == ResponseCode.NotConnect)
                {
                    PluginContext.Operations.AddErrorMessage("Не удалось получить статус оплаты по заказу. Пожалуйста, нажмите на кнопку “Отмена и возврат средств“ и предложите гостю другой способ оплаты.", "FpsPlugin", TimeSpan.FromSeconds(10));
                    Log.Error("Не удалось получить статус оплаты по заказу {@CheckPaymentResponse}", result);
                    return;
                }

                if (result?.Result == true)
                {
                    OnPaymentCompleted();
                    return;
                }
                else
                {
                    // Status 0 shows the not-yet-paid notice. Any other status, or a null response
                    // that makes statusId null, shows the connection error.
                    var statusId = (int?)result?.Status;

                    if (statusId == 0)
                    {
                        PluginContext.Operations.AddNotificationMessage("Оплата еще не произведена.", "FpsPlugin", TimeSpan.FromSeconds(10));
                    }
                    else
                    {
                        PluginContext.Operations.AddErrorMessage("Не удалось проверить статус оплаты. Проверьте подключение к интернету.", "FpsPlugin", TimeSpan.FromSeconds(10));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
            finally
            {
                // The delay keeps the preloader visible for five seconds after each check, whether
                // the check succeeded, failed or returned early.
                Task.Run(() =>
                {
                    try
                    {
                        Thread.Sleep(TimeSpan.FromSeconds(5));
                        CheckPaymentPreloaderVisibility = Visibility.Collapsed;
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, ex.Message);
                    }
                });
            }
        }

        /// <summary>
        /// Moves from a pool thread onto the popup window's dispatcher and opens the guest window
        /// only when a non-primary screen exists. Any failure, including a missing ViewModel or
        /// window, is logged, and the payment goes on without the guest screen.
        /// </summary>
        private void ShowGuestPaymentView()
        {
            Task.Run(() =>
            {
                try
                {
                    ViewModel.Window.Dispatcher.Invoke(() =>
                    {
                        try
                        {
                            var guestScreen = ScreenHelper.GetScreen(item => !item.Primary);

                            if (guestScreen != null)
                            {
                                _guestPaymentPopupView = GuestPaymentPopupView.Generator(Operation.GetHostRestaurant().CompanyName, Order.Number, Order.OpenTime, Price, _paymentQrCodeLink);
                                _guestPaymentPopupView.Show();
                            }
                            else
                            {
                                Log.Information("There is no guest screen, a second monitor is required to display the QR-code");
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Information("Гостевое окно не удалось вывести: {ErrorMEssage}", ex.Message);
                        }
                    });
                }
                catch (Exception ex)
                {
                    Log.Information("Гостевое окно не удалось вывести: {ErrorMEssage}", ex.Message);
                }
            });
        }

        /// <summary>
        /// Fires once because AutoReset is false. For example, a lifetime of 300 seconds gives a
        /// 300000 ms interval and a single call to OnPaymentCancel from a pool thread.
        /// </summary>
        private void StartTimerPaymentCancel()
        {
            var payLifetimeInSecond = PluginContext.ZendeNixConfig.PayLifetimeInSecond;
            _timerPaymentCancel = new Timer(TimeSpan.FromSeconds(payLifetimeInSecond).TotalMilliseconds);
            _timerPaymentCancel.Elapsed += (object sender, ElapsedEventArgs arg) => OnPaymentCancel();
            _timerPaymentCancel.AutoReset = false;
            _timerPaymentCancel.Start();
        }

        /// <summary>
        /// References and callbacks are cleared so that later calls through ?.Invoke do nothing
        /// once the model is closed. The cancel timer is disposed and the UI timer stopped so
        /// neither fires after close.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    _saleToken = null;
                    _paymentQrCodeLink = null;
                    Order = null;
                    PaymentItem = null;
                    PointOfSale = null;
                    Operation = null;
                    ViewManager = null;

                    _onCancel = null;
                    _onOnline = null;
                    _onOffline = null;

                    if (_timerPaymentCancel != null)
                    {
                        _timerPaymentCancel?.Dispose();
                        _timerPaymentCancel = null;
                    }

                    // The display timer is only stopped, not disposed, and its Tick handler stays
                    // attached.
                    _timer?.Stop();
                }
            }
            catch (ObjectDisposedException ex)
            {
                Log.Error(ex, ex.Message);
            }
            catch (AggregateException ex)
            {
                Log.Error(ex, ex.Message);
            }
            // Base disposal still runs when clearing threw one of the two caught exception types.
            // Any other exception skips it and reaches OnClose's catch.
            base.Dispose(disposing);
        }
    }
}
