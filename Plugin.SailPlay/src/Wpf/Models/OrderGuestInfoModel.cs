/*
 * View model for a customer screen opened on one order: it reads the loyalty check-in data stored
 * on the order, shows contact details, balance, tags, product sets, personal actions, privileges,
 * subscriptions and paged order and points history, and lets the operator write off points or
 * apply a promocode. The runtime constructor fills the core fields synchronously, then starts a
 * chain of background loaders that each replace one bound property. Points and promocode changes
 * go to the order through order extension methods that always receive the injected operation
 * service. Four pane visibility properties exclude one another, and both histories are shown seven
 * entries per page from a full list held in a private field.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Plugin.SailPlay.App.Extensions;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Models;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Extensions;
using Plugin.SailPlay.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.SailPlay.App.Wpf.Models
{
    /// <summary>
    ///     Модель данных для экрана <see cref="OrderGuestInfoView" />
    /// </summary>
    public class OrderGuestInfoModel : BaseModel
    {
        /// <summary>
        /// Assigned only by the runtime constructor; used to show the keyboard dialogs and handed
        /// on to the action selector view in GoToBack, so it stays null in the parameterless
        /// constructor.
        /// </summary>
        private IViewManager _viewManager;
        /// <summary>
        /// Error callback taken from the runtime constructor; this class only passes it on to the
        /// action selector view when navigating back.
        /// </summary>
        private Action<Exception> _onError;

        private string _promocode = string.Empty;
        private Visibility _guestInfoVisibility;

        private int _ordersHistoryIndexView;
        private Visibility _ordersHistoryVisibility;
        /// <summary>
        /// Full order history as returned for the customer; OrdersHistoryView holds only the
        /// current page of it, rebuilt by the OrdersHistoryIndexView setter.
        /// </summary>
        private List<OrderHistory> _ordersHistoryList;
        /// <summary>
        /// Current page of at most seven entries cut from _ordersHistoryList; replaced as a new
        /// collection on every page change rather than edited in place.
        /// </summary>
        private ObservableCollection<OrderHistory> _ordersHistoryView;

        private int _pointsHistoryIndexView;
        private Visibility _pointsHistoryVisibility;
        private List<PointsHistory> _pointsHistoryList;
        private ObservableCollection<PointsHistory> _pointsHistoryView;

        private Visibility _privilegeVisibility;
        private ObservableCollection<PrivilegeItem> _privilegeItemCollection;
        private ObservableCollection<SubscriptionItem> _subscriptionItemCollection;

        private string _phone;
        private string _name;
        private string _tags;
        private int _points;
        private int _pointsMax;
        private int _balance;
        private bool _isPointsActivated;
        private bool _isPromocodeActivated;
        private Visibility _enabledBonusWriteOff;
        /// <summary>
        /// Raised when a promocode value containing a newline arrives and lowered by the next
        /// Promocode assignment; it is the only state the setter keeps between calls.
        /// </summary>
        private bool _clear;
        private string _promocodeTitle;
        private PromocodeHelper.PromocodeStatus _promocodeStatus;
        private ObservableCollection<Product> _favoriteProductCollection;
        private ObservableCollection<Product> _recommendationProductCollection;
        private ObservableCollection<Product> _bonusProductCollection;
        private ObservableCollection<MarketingAction> _personalActionCollection;

        /// <summary>
        ///     Данные о клиенте
        /// </summary>
        public CheckinData CheckinData { get; private set; }

        /// <summary>
        /// Raises a change notification on every assignment, even when the status is unchanged.
        /// </summary>
        public PromocodeHelper.PromocodeStatus PromocodeStatus
        {
            get => _promocodeStatus;
            set {
                _promocodeStatus = value;
                OnPropertyChanged(nameof(PromocodeStatus));
            }
        }

        public string PromocodeTitle
        {
            get => _promocodeTitle;
            set {
                _promocodeTitle = value;
                OnPropertyChanged(nameof(PromocodeTitle));
            }
        }

        /// <summary>
        ///     Коллекция продуктов
        /// </summary>
        public ObservableCollection<Product> FavoriteProductCollection
        {
            get => _favoriteProductCollection;
            set
            {
                // The value is padded or trimmed to exactly three items before it is stored, so
                // bindings always see three slots. For example, a two-item collection becomes two
                // items plus one empty Product.
                var updatedCollection = GetValidFavoriteProductCollection(value);
                // GetValidCollection returns a new instance on every path, so this reference check
                // never matches an already stored collection and each assignment raises both
                // notifications.
                if (updatedCollection == _favoriteProductCollection) {
                    return;
                }

                _favoriteProductCollection = updatedCollection;
                OnPropertyChanged(nameof(FavoriteProductCollection));
                OnPropertyChanged("IsFavoriteProductCollectionEmpty");
            }
        }

        /// <summary>
        ///     Коллекция продуктов
        /// </summary>
        public ObservableCollection<Product> RecommendationProductCollection
        {
            get => _recommendationProductCollection;
            set
            {
                // Padded or trimmed to three items like the favourite set; empty slots are
                // Products with a null Name.
                var updatedCollection = GetValidRecommendationProductCollection(value);
                if (updatedCollection == _recommendationProductCollection) {
                    return;
                }

                _recommendationProductCollection = updatedCollection;
                OnPropertyChanged(nameof(RecommendationProductCollection));
                OnPropertyChanged("IsRecommendationProductCollectionEmpty"); return;
            }
        }

        /// <summary>
        ///     Коллекция продуктов
        /// </summary>
        public ObservableCollection<Product> BonusProductCollection
        {
            get => _bonusProductCollection;
            set
            {
                // Uses the same three-item rule and empty Product filler as the recommendation
                // set, so a bonus set of five products keeps its first three.
                var updatedCollection = GetValidRecommendationProductCollection(value);
                if (updatedCollection == _bonusProductCollection) {
                    return;
                }

                _bonusProductCollection = updatedCollection;
                OnPropertyChanged(nameof(BonusProductCollection));
                OnPropertyChanged("IsBonusProductCollectionEmpty"); return;
            }
        }

        /// <summary>
        ///     Коллекция персональных акций
        /// </summary>
        public ObservableCollection<MarketingAction> PersonalActionCollection
        {
            get => _personalActionCollection;
            set
            {
                // Personal actions are limited to three as well; missing slots are filled with
                // MarketingAction instances whose Description is null.
                var updatedCollection = GetValidPersonalActionCollection(value);
                if (updatedCollection == _personalActionCollection) {
                    return;
                }

                _personalActionCollection = updatedCollection;
                OnPropertyChanged(nameof(PersonalActionCollection));
                OnPropertyChanged("IsPersonalActionCollectionEmpty");
            }
        }

        public bool IsFirstOrdersHistoryView
        {
            get
            {
                // True from the second page on; any exception is logged at Information level and
                // reported as false.
                try
                {
                    return OrdersHistoryIndexView > 0;
                }
                catch (Exception ex)
                {
                    Log.Information(ex, ex.Message);
                    return false;
                }
            }
        }

        public bool IsLastOrdersHistoryView
        {
            get
            {
                try
                {
                    // With no list loaded the count is 0, and (0 - 1) / 7 truncates toward zero to
                    // 0, so page 0 is reported as the last page.
                    var historyCount = _ordersHistoryList?.Count ?? 0;
                    // The last page index is (count - 1) / 7: 13 or 14 items give pages 0 and 1,
                    // 15 items give page 2 as well.
                    return OrdersHistoryIndexView < ((historyCount - 1) / 7);
                }
                catch (Exception ex)
                {
                    Log.Information(ex, ex.Message);
                    return false;
                }
            }
        }

        public bool IsFirstPointsHistoryView
        {
            get
            {
                try
                {
                    return PointsHistoryIndexView > 0;
                }
                catch (Exception ex)
                {
                    Log.Information(ex, ex.Message);
                    return false;
                }
            }
        }

        public bool IsLastPointsHistoryView
        {
            get
            {
                try
                {
                    var historyCount = _pointsHistoryList?.Count ?? 0;
                    // Same seven-per-page rule as the order history: with 7 entries (7 - 1) / 7 =
                    // 0 gives one page, with 8 entries the last index becomes 1.
                    return PointsHistoryIndexView < ((historyCount - 1) / 7);
                }
                catch (Exception ex)
                {
                    Log.Information(ex, ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        ///     Телефон
        /// </summary>
        public string Phone
        {
            get => _phone;
            set
            {
                // Skips the notification when the same string is assigned again; the other plain
                // text fields below follow the same pattern.
                if (_phone == value) {
                    return;
                }

                _phone = value;
                OnPropertyChanged(nameof(Phone));
            }
        }

        /// <summary>
        ///     Имя
        /// </summary>
        public string Name
        {
            get => _name;
            set
            {
                if (_name == value) {
                    return;
                }

                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        ///     Теги
        /// </summary>
        public string Tags
        {
            get => _tags;
            set
            {
                if (_tags == value) {
                    return;
                }

                _tags = value;
                OnPropertyChanged(nameof(Tags));
            }
        }

        /// <summary>
        ///     Промокод
        /// </summary>
        public string Promocode
        {
            get => _promocode;
            set
            {
                // Three-state input handling: a value containing a newline means the code was
                // submitted (a typed Enter), so activation runs and the next
                // assignment is treated as the reset that follows it. The _clear flag carries that
                // state across two setter calls and is lowered after one use.
                if (_clear)
                {
                    // Going through the IsPromocodeActivated setter also clears the promocode data
                    // on the order, because that setter does so whenever the value is false.
                    IsPromocodeActivated = false;
                    if ((_promocode?.Length ?? 0) > 0)
                    {
                        // The field holds the text typed before the newline that triggered
                        // activation; removing it from the incoming value keeps only what was
                        // added after it.
                        _promocode = (value ?? "").Replace(_promocode, string.Empty);
                    }
                    _clear = false;
                }
                else if ((value ?? "").Contains("\n"))
                {
                    // The flag is raised before activation, and _promocode still holds the text
                    // from before this value, so activation checks and applies that earlier text,
                    // not the value with the newline.
                    _clear = true;
                    PromocodeActivate();
                }
                else
                {
                    _promocode = value;
                }
                // Raised in all three branches, including the activation branch where the stored
                // text did not change, so the bound input is always refreshed.
                OnPropertyChanged(nameof(Promocode));
            }
        }

        /// <summary>
        ///     Баллы для списания
        /// </summary>
        public int Points
        {
            get => _points;
            set
            {
                if (_points != value)
                {
                    _points = value;
                    OnPropertyChanged(nameof(Points));
                }

                // Runs on every assignment, even an unchanged value, so any edit of the amount
                // requires pressing activate again.
                IsPointsActivated = false;
            }
        }

        /// <summary>
        ///     Баланс клиента
        /// </summary>
        public int Balance
        {
            get => _balance;
            set
            {
                if (_balance == value) {
                    return;
                }

                _balance = value;
                OnPropertyChanged(nameof(Balance));
            }
        }

        /// <summary>
        ///     Активность баллов
        /// </summary>
        public bool IsPointsActivated
        {
            get => _isPointsActivated;
            set
            {
                if (_isPointsActivated != value) {
                    _isPointsActivated = value;
                    OnPropertyChanged(nameof(IsPointsActivated));
                }
            }
        }

        /// <summary>
        ///     Активность промокода 
        /// </summary>
        public bool IsPromocodeActivated
        {
            get => _isPromocodeActivated;
            set
            {
                if (_isPromocodeActivated != value) {
                    _isPromocodeActivated = value;
                    OnPropertyChanged(nameof(IsPromocodeActivated));
                } 

                // Every assignment, true or false, looks up the order by OrderId, so OrderId must
                // be set before this setter is used.
                var order = PluginContext.Operations.GetOrderById(OrderId);

                if (_isPromocodeActivated) {
                }
                else {
                    // When the state is false the promocode data on the order is cleared on every
                    // assignment, not only when the value changes from true.
                    order.ClearPromocodeData(_operationService);
                }
            }
        }

        /// <summary>
        ///     Видимость кнопки списания бонусов
        /// </summary>
        public Visibility EnabledBonusWriteOff
        {
            get => _enabledBonusWriteOff;
            set
            {
                if (_enabledBonusWriteOff == value) {
                    return;
                }

                _enabledBonusWriteOff = value;
                OnPropertyChanged(nameof(EnabledBonusWriteOff));
            }
        }

        /// <summary>
        ///     Видимость главного экрана клиента
        /// </summary>
        public Visibility GuestInfoVisibility
        {
            get => _guestInfoVisibility;
            set
            {
                if (_guestInfoVisibility != value) {
                    _guestInfoVisibility = value;
                    OnPropertyChanged(nameof(GuestInfoVisibility));
                }

                // The four panes are exclusive: showing this one collapses the other three.
                // Collapsing does not cascade, because each setter reacts only to Visible, so the
                // mutual calls end after one level.
                if (_guestInfoVisibility == Visibility.Visible)
                {
                    PointsHistoryVisibility = Visibility.Collapsed;
                    OrdersHistoryVisibility = Visibility.Collapsed;
                    PrivilegeVisibility = Visibility.Collapsed;
                }
            }
        }

        public int OrdersHistoryIndexView
        {
            get => _ordersHistoryIndexView;
            private set
            {
                try
                {
                    // The index is stored and announced before the page is cut, so if GetRange
                    // throws, the index has already moved while OrdersHistoryView keeps its
                    // previous page.
                    if (_ordersHistoryIndexView != value)
                    {
                        _ordersHistoryIndexView = value;
                        OnPropertyChanged(nameof(OrdersHistoryIndexView));
                    }

                    // First entry of the page: page 2 starts at entry 14.
                    var from = (value) * 7;
                    var count = _ordersHistoryList?.Count ?? 0;
                    // Number of entries on this page, at most seven. Example with 15 entries: page
                    // 1 takes 7, page 2 takes 15 - 14 = 1, page 3 gives -6 and GetRange throws,
                    // which the catch below absorbs.
                    var countView = ((count - from) > 7) ? 7 : count - from;
                    // A negative index also ends here: page -1 gives from = -7, and GetRange
                    // rejects it with ArgumentOutOfRangeException.
                    var historyView = _ordersHistoryList?.GetRange(from, countView) ?? Enumerable.Empty<OrderHistory>().ToList();

                    // The page is rebuilt even when the index did not change, which is how the
                    // loaders refresh the view by assigning 0 again.
                    OrdersHistoryView = new ObservableCollection<OrderHistory>(historyView);
                }
                catch (ArgumentOutOfRangeException)
                {
                }
                catch (ArgumentException)
                {
                }

            }
        }
        public Visibility OrdersHistoryVisibility
        {
            get => _ordersHistoryVisibility;
            set
            {
                if (_ordersHistoryVisibility != value)
                {
                    _ordersHistoryVisibility = value;
                    OnPropertyChanged(nameof(OrdersHistoryVisibility));
                }

                // Showing the order history collapses the guest info, points history and privilege
                // panes.
                if (_ordersHistoryVisibility == Visibility.Visible)
                {
                    PointsHistoryVisibility = Visibility.Collapsed;
                    GuestInfoVisibility = Visibility.Collapsed;
                    PrivilegeVisibility = Visibility.Collapsed;
                }
            }
        }
        public ObservableCollection<OrderHistory> OrdersHistoryView
        {
            get => _ordersHistoryView;
            private set
            {
                if (_ordersHistoryView == value) {
                    return;
                }

                _ordersHistoryView = value;
                OnPropertyChanged(nameof(OrdersHistoryView)); 
            }
        }



        public int PointsHistoryIndexView
        {
            get => _pointsHistoryIndexView;
            private set
            {
                try
                {
                    if (_pointsHistoryIndexView != value)
                    {
                        _pointsHistoryIndexView = value;
                        OnPropertyChanged(nameof(PointsHistoryIndexView));
                    }

                    // Same paging as the order history: the page starts at index times seven, and
                    // an out-of-range page leaves PointsHistoryView as it was.
                    var from = (value) * 7;
                    var count = _pointsHistoryList?.Count ?? 0;
                    var countView = ((count - from) > 7) ? 7 : count - from;
                    var historyView = _pointsHistoryList?.GetRange(from, countView) ?? Enumerable.Empty<PointsHistory>().ToList();

                    PointsHistoryView = new ObservableCollection<PointsHistory>(historyView);
                }
                catch (ArgumentOutOfRangeException)
                {
                }
                catch (ArgumentException)
                {
                }

            }
        }
        public Visibility PointsHistoryVisibility
        {
            get => _pointsHistoryVisibility;
            set
            {
                if (_pointsHistoryVisibility != value)
                {
                    _pointsHistoryVisibility = value;
                    OnPropertyChanged(nameof(PointsHistoryVisibility));
                }

                // Showing the points history collapses the other three panes.
                if (_pointsHistoryVisibility == Visibility.Visible)
                {
                    OrdersHistoryVisibility = Visibility.Collapsed;
                    GuestInfoVisibility = Visibility.Collapsed;
                    PrivilegeVisibility = Visibility.Collapsed;
                }
            }
        }
        public ObservableCollection<PointsHistory> PointsHistoryView
        {
            get => _pointsHistoryView;
            private set
            {
                if (_pointsHistoryView == value) {
                    return;
                }

                _pointsHistoryView = value;
                OnPropertyChanged(nameof(PointsHistoryView));
            }
        }

        /// <summary>
        ///     Видимость экрана привилегий клиента
        /// </summary>
        public Visibility PrivilegeVisibility
        {
            get => _privilegeVisibility;
            set
            {
                if (_privilegeVisibility != value) {
                    _privilegeVisibility = value;
                    OnPropertyChanged(nameof(PrivilegeVisibility));
                }

                // Showing privileges collapses the other three panes.
                if (_privilegeVisibility == Visibility.Visible)
                {
                    PointsHistoryVisibility = Visibility.Collapsed;
                    OrdersHistoryVisibility = Visibility.Collapsed;
                    GuestInfoVisibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        ///     Коллекция активных привилегий пользователя
        /// </summary>
        public ObservableCollection<PrivilegeItem> PrivilegeItemCollection
        {
            get => _privilegeItemCollection;
            private set
            {
                if (_privilegeItemCollection == value) {
                    return;
                }

                _privilegeItemCollection = value;
                OnPropertyChanged(nameof(PrivilegeItemCollection));
            }
        }
        /// <summary>
        ///     Коллекция активных абонементов пользователя
        /// </summary>
        public ObservableCollection<SubscriptionItem> SubscriptionItemCollection
        {
            get => _subscriptionItemCollection;
            private set
            {
                if (_subscriptionItemCollection == value) {
                    return;
                }

                _subscriptionItemCollection = value;
                OnPropertyChanged(nameof(SubscriptionItemCollection));
            }
        }

        /// <summary>
        ///     GUID заказа
        /// </summary>
        public Guid OrderId { get; private set; }

        /// <summary>
        /// Passed to every order extension call that changes the order (points, promocode, product)
        /// and to the action selector view; null in the parameterless constructor.
        /// </summary>
        private readonly IOperationService _operationService;

        /// <summary>
        ///     Вход в режим модели данных для отображения в режиме разработке
        /// </summary>
        public OrderGuestInfoModel()
        {
            // заглушка
            CheckinData = new CheckinData
            {
                FirstName = "FirstName",
                MiddleName = "MiddleName",
                TotalPoints = 1000,
                UserPhone = "70000000000"
            };

            // Fixed values for the design surface; this constructor reads no order. Assigning
            // Points also sets IsPointsActivated to false.
            Points = 11;
            // No newline is present and _clear is false, so the text is simply stored and no
            // activation starts.
            Promocode = "Test";
            // IsPromocodeActivated is still false here, so the status is Default and
            // CheckPromocode is not called.
            PromocodeStatus = IsPromocodeActivated ? PromocodeHelper.CheckPromocode(Promocode) : PromocodeHelper.PromocodeStatus.Default;

            GuestInfoVisibility = Visibility.Visible;
            EnabledBonusWriteOff = PluginContext.Config.EnabledBonusWriteOff ? Visibility.Visible : Visibility.Collapsed;

            // Fills Phone, Balance and Name from the check-in data above; Name becomes the first
            // and middle names joined by a space.
            LoadUserInfo();
            try {  
                Tags = "Tag 1";

            } catch (Exception ex) {
                Log.Error(ex, "Loading secondary data failed: {ErrorMessage}", ex.Message);
            }

            // Two products go in, and the setter pads them to three with an empty Product;
            // PersonalActionCollection below likewise becomes three items.
            FavoriteProductCollection = new ObservableCollection<Product>(new List<Product>()
            {
                new Product { Id = Guid.NewGuid().ToString(), Name = "Длинный текст текст текст текст текст текст текст", Prefix = "wer", Price = 12234324.234234m },
                new Product { Id = Guid.NewGuid().ToString(), Name = "Короткий текст", Prefix = "wer", Price = 12234324.234234m, Size = "300M" }
            });

            PersonalActionCollection = new ObservableCollection<MarketingAction>(new List<MarketingAction>()
            {
                new MarketingAction(),
                new MarketingAction()
            });


            // Privilege and subscription setters do no padding, so exactly two items of each are
            // shown.
            PrivilegeItemCollection = new ObservableCollection<PrivilegeItem>(new List<PrivilegeItem>
            {
                new PrivilegeItem() { Description = CultureHelper.GetCultureString("string_loading"), Count = 1, CountPrefix = "qwe" },
                new PrivilegeItem() { Description = CultureHelper.GetCultureString("string_loading"), Count = 1, CountPrefix = "qwe" },
            });
            SubscriptionItemCollection = new ObservableCollection<SubscriptionItem>(new List<SubscriptionItem>
            {
                    SubscriptionItem.Create(
                        CultureHelper.GetCultureString("string_subscription_name"),
                        CultureHelper.GetCultureString("string_subscription_description"),
                        15,
                       DateTime.Now.AddDays(-5.0)
                    ),
                    SubscriptionItem.Create(
                        CultureHelper.GetCultureString("string_subscription_name"),
                        CultureHelper.GetCultureString("string_subscription_description"),
                        15,
                       DateTime.Now.AddDays(-5.0)
                    )
            });
        }

        /// <summary>
        ///     Входит в режим модели данных для отображения в процессе выполнения
        /// </summary>
        /// <param name="orderId">GUID заказа</param>
        /// <param name="viewManager"></param>
        /// <param name="onError"></param>
        public OrderGuestInfoModel(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
        {
            // Stored outside the loading operation because the field is readonly and may only be
            // assigned in the constructor.
            _operationService = operationService;

            RunLoadingOperation(() =>
            {
                try
                {
                    try
                    {
                        // Set first because the IsPromocodeActivated setter and LoadPointsMax read
                        // OrderId to find the order.
                        OrderId = orderId;

                        _viewManager = viewManager;
                        _onError = onError;

                        PromocodeTitle = CultureHelper.GetCultureString("string_promocode");
                        GuestInfoVisibility = Visibility.Visible;

                        SetLoadingMessage(CultureHelper.GetCultureString("string_get_guest_data"));
                        // CheckinData is read from the order once here; every later loader reads
                        // this same instance.
                        var order = PluginContext.Operations.GetOrderById(orderId);
                        CheckinData = order.GetCheckinData();
                        LoadUserInfo();

                        // The stored promocode passes through the setter, so the usual newline and
                        // _clear handling applies to it too.
                        Promocode = order.GetPromocodeData();
                         // A non-blank stored code marks the promocode as active; a blank one sets
                         // false, which also clears the promocode data on the order.
                         IsPromocodeActivated = !string.IsNullOrWhiteSpace(Promocode);
                        // The status is checked only for an active code, by calling CheckPromocode
                        // on the helper with the code alone, without the phone that
                        // PromocodeActivate passes.
                        PromocodeStatus = IsPromocodeActivated ? PromocodeHelper.CheckPromocode(Promocode) : PromocodeHelper.PromocodeStatus.Default;
                         
                        IsPointsActivated = false;

                        // The points limit is loaded and the write-off button shown only when
                        // write-off is enabled in the plugin config; otherwise _pointsMax stays 0.
                        if (PluginContext.Config.EnabledBonusWriteOff)
                        {
                            SetLoadingMessage(CultureHelper.GetCultureString("string_get_redeemed_points"));
                            LoadPointsMax();
                            EnabledBonusWriteOff = Visibility.Visible;
                        }
                        else
                        {
                            EnabledBonusWriteOff = Visibility.Collapsed;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, ex.Message);
                        // Any failure while loading the core data logs the error and returns to
                        // the action selector view for the same order.
                        GoToBack();
                    }

                }
                finally
                {
                    // Runs whether loading succeeded or failed, so the loading message never stays
                    // on screen.
                    ClearLoadingMessage();
                }

                try
                {
                    // Each link gets an async lambda, so ContinueWith yields a task that finishes
                    // once the lambda hands back its inner task at its first await. The loaders
                    // therefore start in this order but may overlap, and a failed link does not
                    // stop the next one. The task argument each loader receives is never read.
                    // This try only catches errors raised while building the chain; errors inside
                    // the loaders are logged by each loader.
                    Task.Run(async () => await LoadUserTags())
                    .ContinueWith(async task =>
                    {

                        await LoadFavoriteProductCollection(task).ConfigureAwait(false);

                    }).ContinueWith(async task =>
                    {
                        await LoadRecommendationProductCollection(task).ConfigureAwait(false);

                    }).ContinueWith(async task =>
                    {
                        await LoadBonusProductCollection(task).ConfigureAwait(false);

                    }).ContinueWith(async task =>
                    {
                        await LoadPersonalActionCollection(task).ConfigureAwait(false);

                    }).ContinueWith(async task =>
                    {
                        await PrivilegeLoad(task).ConfigureAwait(false);

                    }).ContinueWith(async task =>
                    {
                        await SubscriptionsLoad(task).ConfigureAwait(false);

                    }).ContinueWith(async task =>
                    {
                        await LoadOrderHistory(task).ConfigureAwait(false);

                    }).ContinueWith(async task =>
                    {
                        await LoadPointsHistory(task).ConfigureAwait(false);

                    });

                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Loading secondary data failed: {ErrorMessage}", ex.Message);
                }
            });
        }

        /// <summary>
        ///     Добавление промо-блюда
        /// </summary>
        /// <param name="productId">GUID блюда</param>
        public void AddProduct(string productId)
        {
            RunLoadingOperation(() =>
            {
                try
                {
                    // The parse result is ignored: text that is not a GUID leaves productGuid as
                    // Guid.Empty, and that value is passed to the order call.
                    Guid.TryParse(productId, out var productGuid);

                    var order = PluginContext.Operations.GetOrderById(OrderId);
                     
                    // The product is added through an order extension with the operation service;
                    // failures are logged and nothing is shown to the user.
                    order.AddSailPlayPreferenceProduct(productGuid, _operationService);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, ex.Message);
                }
            });
        }
        /// <summary>
        ///     Доступность добавления продукта в заказ
        /// </summary>
        /// <param name="productId">GUID блюда</param>
        public bool CanAddProduct(string productId)
        {
            try
            {
                // An unparsable id becomes Guid.Empty and is looked up like any other id.
                Guid.TryParse(productId, out var productGuid);

                var product  = PluginContext.Operations.TryGetProductById(productGuid);

                if (product == null)
                {
                    return false;
                }

                // True only when the product exists and is active; a missing product or any
                // exception gives false.
                return product.IsActive;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        ///     Переход в режим модели данных главного экрана плагина
        /// </summary>
        public void GoToBack()
        {
            try
            {
                // Replaces the current view with the action selector for the same order, passing
                // on the view manager, error callback and operation service taken by the runtime
                // constructor.
                PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator(OrderId, _viewManager, _onError, _operationService));
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }
        /// <summary>
        ///     Переход в режим модели данных заказа
        /// </summary>
        public void ToOrder()
        {
            // Closing goes through the window's dispatcher, since a WPF window may only be closed
            // on its own thread and callers here may run elsewhere.
            ViewModel.Window.Dispatcher.Invoke(() => ViewModel.Window.Close());
        }
        /// <summary>
        ///     Вызов модального окна ввода кол-ва баллов
        /// </summary>
        public void ShowPointsKeyboard()
        {
            try
            {
                // The keyboard opens with the current amount, and the parsed result goes through
                // the Points setter, which also resets IsPointsActivated.
                Points = int.Parse(_viewManager.ShowKeyboard(ViewModel.Window, CultureHelper.GetCultureString("string_enter_number_of_points_to_be_redeemed"), Points.ToString(), 6));
            }
            catch (FormatException)
            {
                // Empty or non-numeric input sets the amount to 0.
                Points = 0;
            }
            catch (Exception ex)
            {
                // Other failures, such as a null result (ArgumentNullException) or a number too
                // large for int (OverflowException), are logged and also give 0.
                Log.Error(ex, ex.Message);
                Points = 0;
            }
        }
        /// <summary>
        ///     Вызов модального окна ввода промокода
        /// </summary>
        public void ShowPromocodeKeyboard()
        {
            try
            {
                // The entered text goes through the Promocode setter, so a value containing a
                // newline starts activation. On an exception the current code stays unchanged.
                Promocode = _viewManager.ShowKeyboard(ViewModel.Window, CultureHelper.GetCultureString("string_enter_promo_code"), Promocode, 12);
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }
        /// <summary>
        ///     Активация списания баллов
        /// </summary>
        public void PointsActivate()
        {
            RunLoadingOperation(() =>
            {
                // Toggle: when points are already activated, pressing again writes zero to the
                // order and deactivates. Otherwise the amount is clamped to _pointsMax before it
                // is sent. The state is taken first, since setting Points resets the flag.
                var activate = !IsPointsActivated;
                if (IsPointsActivated)
                {
                    Points = 0;
                }
                else if (Points > _pointsMax)
                {
                    PluginContext.Operations.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_it_is_not_possible_to_write_off_more_points_for_order"), _pointsMax));
                    // Example: with _pointsMax = 150 and 200 entered, the error is shown and 150
                    // is written off.
                    Points = _pointsMax;
                }

                // The flag is set before the order is updated, so the order receives 0 when
                // deactivating and the clamped amount when activating.
                IsPointsActivated = activate;

                var order = PluginContext.Operations.GetOrderById(OrderId);
                // The order is written on every press, deactivation included.
                order.SetPointsData(Points, _operationService);
            });
        }
        /// <summary>
        ///     Сброс введенного кол-ва баллов
        /// </summary>
        public void ClearPoints()
        {
            // Only the model is reset; the points already written to the order are not changed
            // here.
            Points = 0;
            IsPointsActivated = false;
        }
        /// <summary>
        ///     Активация промокода
        /// </summary>
        public void PromocodeActivate()
        {
            RunLoadingOperation(() =>
            {
                // The order is fetched even on the deactivation path, where only the
                // IsPromocodeActivated setter below uses it.
                var order = PluginContext.Operations.GetOrderById(OrderId);

                if (!IsPromocodeActivated)
                {
                    // A blank or missing phone is passed as null, so the check runs without a
                    // phone.
                    var phone = order.GetCheckinData()?.UserPhone;
                    phone = string.IsNullOrWhiteSpace(phone) ? null : phone;

                    SetLoadingMessage(CultureHelper.GetCultureString("string_request_for_information_by_promo_code"));
                    // The stored promocode is checked through a string extension; the result is
                    // shown even when it is not Applied.
                    PromocodeStatus = Promocode.CheckPromocode(phone);

                    // Only an Applied status writes the code to the order and changes the title;
                    // the order is written before the model is marked active.
                    if (PromocodeStatus == PromocodeHelper.PromocodeStatus.Applied)
                    {
                        SetLoadingMessage(CultureHelper.GetCultureString("string_application_of_promo_code"));
                        order.SetPromocodeData(Promocode, _operationService);
                        PromocodeTitle = CultureHelper.GetCultureString("string_promocode_applied");
                    }
                    else
                    {
                        // Any other status leaves the promocode inactive, with the returned status
                        // still displayed.
                        return;
                    }
                }
                // Acts as a toggle: after a successful apply it becomes true; if the code was
                // already active, the check is skipped and it becomes false, which clears the
                // promocode data on the order.
                IsPromocodeActivated = !IsPromocodeActivated;
            });
        }
        /// <summary>
        ///     Сброс введенного промокода
        /// </summary>
        public void RemovePromocode()
        {
            // The status is reset only when a code was active; for an inactive code only the text
            // is cleared.
            if (IsPromocodeActivated)
            {
                IsPromocodeActivated = false;

                PromocodeStatus = PromocodeHelper.PromocodeStatus.Default;
            }
            // Goes through the setter: if _clear is raised, the reset branch runs, leaves the text
            // empty and lowers the flag.
            Promocode = string.Empty;
        }

        /// <summary>
        ///     Переход на информацию о клиенте
        /// </summary>
        public void GuestInfoSelect()
        {
            GuestInfoVisibility = Visibility.Visible;
        }
        /// <summary>
        /// No bounds check here; the caller is expected to consult IsLastOrdersHistoryView, and a
        /// page past the end keeps the previous view.
        /// </summary>
        public void UpOrdersHistoryIndexView()
        {
            OrdersHistoryIndexView += 1;
        }

        /// <summary>
        /// Below page 0 the setter's GetRange throws and the view stays as it was, while the index
        /// becomes negative.
        /// </summary>
        public void DownOrdersHistoryIndexView()
        {
            OrdersHistoryIndexView -= 1;
        }
        /// <summary>
        ///     Переход на историю заказов пользователя
        /// </summary>
        public void OrdersHistorySelect()
        {
            OrdersHistoryVisibility = Visibility.Visible;
        }
        /// <summary>
        /// Same unchecked stepping as the order history, using IsLastPointsHistoryView for the
        /// upper bound.
        /// </summary>
        public void UpPointsHistoryIndexView()
        {
            PointsHistoryIndexView += 1;
        }

        /// <summary>
        /// Unchecked, like DownOrdersHistoryIndexView.
        /// </summary>
        public void DownPointsHistoryIndexView()
        {
            PointsHistoryIndexView -= 1;
        }
        /// <summary>
        ///     Переход на историю бонусов пользователя
        /// </summary>
        public void PointsHistorySelect()
        {
            PointsHistoryVisibility = Visibility.Visible;
        }
        /// <summary>
        ///     Переход на информацию о привилегиях клиента
        /// </summary>
        public void PrivilegeSelect()
        {
            PrivilegeVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Runs on the thread pool; the task parameter is never read.
        /// </summary>
        private async Task PrivilegeLoad(Task task)
        {
            await Task.Run(() =>
            {
                try
                {
                    // A single loading item is shown first; if fetching the privileges throws,
                    // that item stays.
                    PrivilegeItemCollection = new ObservableCollection<PrivilegeItem>(new List<PrivilegeItem>
                    {
                        new PrivilegeItem() {Description = CultureHelper.GetCultureString("string_loading")},
                    });
                    // Reads the CheckinData captured by the constructor; a null CheckinData throws
                    // and is logged.
                    PrivilegeItemCollection = new ObservableCollection<PrivilegeItem>(CheckinData.GetPrivilege());
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Failed to load privileges: {ErrorMessage}", ex.Message);
                }
            });
        }
        private async Task SubscriptionsLoad(Task task)
        {
            await Task.Run(() =>
            {
                try
                {
                    // Shows a loading item first; it stays if fetching the subscriptions fails.
                    SubscriptionItemCollection = new ObservableCollection<SubscriptionItem>(new List<SubscriptionItem>
                    {
                        new SubscriptionItem {Description = CultureHelper.GetCultureString("string_loading"), }
                    });
                    SubscriptionItemCollection = new ObservableCollection<SubscriptionItem>(CheckinData.GetSubscriptions());
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Failed to load swubscriptions: {ErrorMessage}", ex.Message);
                }
            });
        }
        private async Task LoadPointsHistory(Task task)
        {
            await Task.Run(() =>
            {
                try
                {
                    // A one-entry list holding the loading text is paged in first so the history
                    // pane shows it.
                    _pointsHistoryList = new List<PointsHistory> { new PointsHistory { Description = $"                        {CultureHelper.GetCultureString("string_loading")}" } };
                    PointsHistoryIndexView = 0;
                    // Assigning 0 again is what rebuilds the page from the new list, because the
                    // index setter cuts the view on every assignment, even an unchanged one.
                    _pointsHistoryList = CheckinData.GetPointsHistory().ToList();
                    PointsHistoryIndexView = 0;
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Failed to load bonus history: {ErrorMessage}", ex.Message);
                }
            });
        }
        /// <summary>
        /// Same two-step load as the points history: a loading entry on page 0, then the real
        /// history on page 0.
        /// </summary>
        private async Task LoadOrderHistory(Task task)
        {
            await Task.Run(() =>
            {
                try
                {
                    _ordersHistoryList = new List<OrderHistory> { new OrderHistory { OrderNum = CultureHelper.GetCultureString("string_loading") } };
                    OrdersHistoryIndexView = 0;
                    _ordersHistoryList = CheckinData.GetOrdersHistory().ToList();
                    OrdersHistoryIndexView = 0;
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Failed to load operation history: {ErrorMessage}", ex.Message);
                }
            });
        }
        /// <summary>
        ///     Загрузка данных о теге
        /// </summary>
        private async Task LoadUserTags()
        {
            await Task.Run(() =>
             {
                 try
                 {
                     // The loading text is shown until the tags arrive; on failure the catch
                     // replaces it with the no-tags text.
                     Tags = CultureHelper.GetCultureString("string_loading");
                     // Tags are joined one per line; an empty tag list gives an empty string, not
                     // the no-tags text.
                     Tags = string.Join("\n", CheckinData.GetTags());
                 }
                 catch (Exception ex)
                 {
                     Log.Error(ex, "Failed to get user tags: {ErrorMessage}", ex.Message);
                     Tags = CultureHelper.GetCultureString("string_no_tags");
                 }
             });
        }
        /// <summary>
        ///     Загрузка данных о клиенте
        /// </summary>
        private void LoadUserInfo()
        {
            try
            {
                // A null CheckinData throws here and is logged; assignments made before a failure
                // are kept.
                Phone = CheckinData.UserPhone;
                // A null first or middle name leaves only the other name and the space.
                Name = $"{CheckinData.FirstName} {CheckinData.MiddleName}";
                Balance = CheckinData.TotalPoints;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to get user information: {ErrorMessage}", ex.Message);
            }
        }
        /// <summary>
        ///     Загрузка данных о максимально возможном кол-ве списываемых баллов за заказ
        /// </summary>
        private void LoadPointsMax()
        {
            // Not caught here: an exception goes up to the runtime constructor, which logs it and
            // navigates back.
            var calcData = PluginContext.Operations.GetOrderById(OrderId).MarketingActionCalc(_operationService).GetMarketingActionCalcData();
             // Missing calculation data, cart or value gives a limit of 0.
             _pointsMax = calcData?.Cart?.TotalDiscountPointsMaxForUser ?? 0;

            // Example with a limit of 150: an amount of 0 or 200 becomes 150, while 80 is kept.
            // With a limit of 0 the amount becomes 0.
            if (Points > _pointsMax || !(Points > 0)) // Установка границ для кол-ва баллов. При любой загрузке плагина.
            {
                Points = _pointsMax;
            }
        }

        /// <summary>
        ///     Загрузка привычного набора продуктов
        /// </summary>
        /// <warning>
        ///     На данный момент фильтрации нет
        /// </warning>
        private async Task LoadFavoriteProductCollection(Task task)
        {
            await Task.Run(() =>
            {
                try
                {
                    // Without check-in data the collection keeps its current value.
                    if (CheckinData == null)
                    {
                        return;
                    }

                    // The setter pads or trims the products to three items.
                    FavoriteProductCollection = new ObservableCollection<Product>(CheckinData.GetFavoriteProducts());

                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Failed to get dish collection: {ErrorMessage}", ex.Message);
                }
            });
        }


        /// <summary>
        ///     Загрузка рекомендованного набора продуктов
        /// </summary>
        /// <warning>
        ///     На данный момент фильтрации нет
        /// </warning>
        private async Task LoadRecommendationProductCollection(Task task)
        {
            await Task.Run(() =>
            {
                try
                {
                    if (CheckinData == null)
                    {
                        return;
                    }

                    // Padded or trimmed to three items by the setter.
                    RecommendationProductCollection = new ObservableCollection<Product>(CheckinData.GetRecommendationProducts());
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Failed to get dish collection: {ErrorMessage}", ex.Message);
                }
            });
        }
        /// <summary>
        ///     Загрузка бонусного набора продуктов
        /// </summary>
        /// <warning>
        ///     На данный момент фильтрации нет
        /// </warning>
        private async Task LoadBonusProductCollection(Task task)
        {
            await Task.Run(() =>
            {
                try
                {
                    if (CheckinData == null)
                    {
                        return;
                    }

                    // Trimmed or padded to three items by the setter.
                    BonusProductCollection = new ObservableCollection<Product>(CheckinData.GetBonusProducts());
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Failed to get dish collection: {ErrorMessage}", ex.Message);
                }
            });
        }
        /// <summary>
        ///     Загрузка персональных акций
        /// </summary>
        /// <warning>
        ///     На данный момент фильтрации нет
        /// </warning>
        private async Task LoadPersonalActionCollection(Task task)
        {
            await Task.Run(() =>
            {
                try
                {
                    if (CheckinData == null)
                    {
                        return;
                    }

                    // The setter limits the actions to three items.
                    PersonalActionCollection = new ObservableCollection<MarketingAction>(CheckinData.GetPersonalActions());
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Failed to get dish collection: {ErrorMessage}", ex.Message);
                }
            });
        }

        #region Constrain collection to count

        /// <summary>
        /// Favourite and recommendation sets both keep three slots, with Products whose Name is
        /// null as filler.
        /// </summary>
        private ObservableCollection<Product> GetValidFavoriteProductCollection(ObservableCollection<Product> collection)
        {
            return GetValidCollection(collection, 3, () => new Product { Name = null });
        }
        private ObservableCollection<Product> GetValidRecommendationProductCollection(ObservableCollection<Product> collection)
        {
            return GetValidCollection(collection, 3, () => new Product { Name = null });
        }

        private ObservableCollection<MarketingAction> GetValidPersonalActionCollection(ObservableCollection<MarketingAction> collection)
        {
            // Filler actions have a null Description.
            return GetValidCollection(collection, 3, () => new MarketingAction { Description = null });
        }

        /// <summary>
        /// Always returns a new collection of exactly maxCount items: null counts as empty, shorter
        /// input is copied and padded with generated items, and longer input keeps its first
        /// maxCount items. Example with maxCount 3: one item becomes that item plus two generated
        /// ones, and five items become the first three.
        /// </summary>
        private ObservableCollection<T> GetValidCollection<T>(ObservableCollection<T> collection, int maxCount, Func<T> emptyItemGenerator)
        {
            try
            {
                // The parameter is replaced locally only; the caller's reference is not changed.
                collection = collection ?? new ObservableCollection<T>();
                if (collection.Count < maxCount)
                {
                    var newCollection = new ObservableCollection<T>(collection);

                    // The bound uses the input count, which does not change as newCollection
                    // grows, so exactly maxCount minus count items are added.
                    for (var i = 0; i < (maxCount - collection.Count); i++)
                    {
                        newCollection.Add(emptyItemGenerator.Invoke());
                    }

                    return newCollection;
                }
                else
                {
                    // Exactly maxCount items also come back through a copy, not the input
                    // instance.
                    return new ObservableCollection<T>(collection.Take(maxCount));
                }
            }
            catch (Exception ex)
            {
                // On failure an empty collection is returned, so the view gets no slots at all
                // instead of three.
                Log.Error(ex, "An error occurred while generating the correct collection for preferences: {Error Message}", ex.Message);
                return new ObservableCollection<T>();
            }
        }    

        #endregion

        /// <summary>
        /// The scanned text is applied as the promocode and activated at once. A null value throws,
        /// and the exception is logged.
        /// </summary>
        public void OnBarcodeScanned(string value)
        {
            RunLoadingOperation(() =>
            {
                try
                {
                    // The trailing newline is dropped, so the setter stores the code and only the
                    // explicit call below activates it.
                    Promocode = value.Replace("\n", string.Empty);
                    // Activation runs whatever the setter did: if _clear was raised from an
                    // earlier newline entry, the setter takes the reset branch and deactivates
                    // instead of storing the plain value.
                    PromocodeActivate();
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "An attempt to process the scanned value failed with an error: {ErrorMessage}", ex.Message);
                }
            });
        }
    }
}
