namespace Plugin.SailPlay.App.Wpf.Models
{
    // Standart.
    using System;
    using System.Collections.Generic;

    // External.
    using Serilog;

    // Project.
    using Base;
    using Clients.SailPlay.Enums;
    using Plugin.SailPlay.App.Extensions;
    using Plugin.SailPlay.App.Extensions.Order.SailPlay;
    using Plugin.SailPlay.App.Helpers;
    using Resto.Front.Api;
    using PluginContext = Plugin.SailPlay.PluginContext;
    using Resto.Front.Api.Data.Orders;
    using Resto.Front.Api.UI;
    using Validators;
    using ViewModels;
    using Views;

    /// <summary>
    /// Модель представления для проведения чекина гостя.
    /// </summary>
    internal class GuestCheckinModel : BaseModel
    {
        /// <summary>Телефон гостя</summary>
        private string _phone = string.Empty;

        /// <summary>Номер карты гостя</summary>
        private string _cardNumber = string.Empty;

        /// <summary>Доступность поля телефона для ввода</summary>
        private bool _isPhoneEnabled = true;

        /// <summary>Доступность поля номера карты для ввода</summary>
        private bool _isCardNumberEnabled = true;

        /// <summary>Идентификатор заказа</summary>
        private Guid _orderId;

        /// <summary>Менеджер представлений в iiko</summary>
        public IViewManager ViewManager { get; private set; }

        /// <summary>Выполняемое операция при возникновении ошибки</summary>
        private readonly Action<Exception> _onError;

        /// <summary>Сервис для работы с заказами</summary>
        private readonly IOperationService _operationService;

        /// <summary>
        /// Номер телефона гостя
        /// </summary>
        public string Phone
        {
            // The setter below normalises the phone: "+" is dropped and a leading 8 becomes 7, so
            // "89161234567" and "+79161234567" both end up as "79161234567".
            get => _phone;
            set
            {
                string newPhone = value.Replace("+", "");
                if (!string.IsNullOrWhiteSpace(newPhone) && newPhone[0] == '8')
                    newPhone = newPhone.Remove(0, 1).Insert(0, "7");

                // The comparison is made after normalisation, so typing the same number in another
                // form raises no change and does not lock the card field.
                if (!_phone.Equals(newPhone))
                {
                    _phone = newPhone;

                    // Only numbers starting with "79" are cut to 11 digits; a longer value with
                    // any other prefix is kept whole.
                    if (_phone.Length > 11 && _phone[0] == '7' && _phone[1] == '9')
                        _phone = _phone.Substring(0, 11);

                    // Entering a phone locks the card field, so the guest is looked up by one key
                    // only; both fields are unlocked again only by clearing or an empty keyboard
                    // result.
                    IsCardNumberEnabled = false;
                    OnPropertyChanged(nameof(Phone));
                }
            }
        }

        /// <summary>
        /// Номер карты гостя
        /// </summary>
        public string CardNumber
        {
            get => _cardNumber;
            set
            {
                // Mirror of the phone rule: a new card number locks the phone field. No
                // normalisation is done here.
                if (!_cardNumber.Equals(value))
                {
                    _cardNumber = value;
                    IsPhoneEnabled = false;
                    OnPropertyChanged(nameof(CardNumber));
                }
            }
        }

        /// <summary>
        /// Доступность поля Phone для ввода
        /// </summary>
        public bool IsPhoneEnabled
        {
            get => _isPhoneEnabled;
            set
            {
                if (!_isPhoneEnabled.Equals(value))
                {
                    _isPhoneEnabled = value;
                    OnPropertyChanged(nameof(IsPhoneEnabled));
                }
            }
        }

        /// <summary>
        /// Доступность поля CardNumber для ввода
        /// </summary>
        public bool IsCardNumberEnabled
        {
            get => _isCardNumberEnabled;
            set
            {
                if (!_isCardNumberEnabled.Equals(value))
                {
                    _isCardNumberEnabled = value;
                    OnPropertyChanged(nameof(IsCardNumberEnabled));
                }
            }
        }

        /// <summary>
        /// Создает пустую модель представления для проведения чека.
        /// </summary>
        public GuestCheckinModel() { }

        /// <summary>
        /// Создает модель представления для проведения чека.
        /// </summary>
        /// <param name="orderId">Идентификатор заказа</param>
        /// <param name="viewManager">Менеджер представлений в iiko</param>
        /// <param name="onError">Delegate с операциями при возникновении ошибки</param>
        /// <param name="operationService">Сервис для работы с заказами</param>
        public GuestCheckinModel(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
        {
            // Fields are set before the load starts, since the load reads the order id and may set
            // Phone or CardNumber, which in turn fire change notifications.
            _operationService = operationService;
            _orderId = orderId;
            ViewManager = viewManager;
            _onError = onError;
            RunLoadingOperation(() => LoadCheckinData());
        }

        /// <summary>
        /// Загружает данные о госте в модель представления, в
        /// случае, если эти данные привязаны к заказу со значением
        /// идентификатора - <see cref="_orderId"/>.
        /// </summary>
        public void LoadCheckinData()
        {
            IOrder order = null;
            try
            {
                // Получает заказ по идентификатору.
                order = PluginContext.Operations.GetOrderById(_orderId);

                // Получает данные о госте, привязанные к заказу.
                var orderCheckinData = order.GetCheckinData();

                // Phone wins over card: a card number from the order is shown only when the stored
                // phone is blank, so at most one field is filled and the other is locked.
                if (orderCheckinData != null)
                {
                    if (!string.IsNullOrWhiteSpace(orderCheckinData.UserPhone))
                        Phone = orderCheckinData.UserPhone;
                    else if (!string.IsNullOrWhiteSpace(orderCheckinData.OriginId))
                        CardNumber = orderCheckinData.OriginId;
                }
            }
            catch (Exception ex)
            {
                // order may still be null here if fetching it failed, hence the null-conditional
                // access in the log arguments.
                Log.Error(ex, "An error occurred while loading user data attached to order {OrderNum}:{OrderId}: {ErrorMessage}", order?.Number, order?.Id, ex.Message);
            }
        }

        /// <summary>
        /// Открывает экранную клавиатуру для ввода номера телефона гостя.
        /// </summary>
        public void ShowPhoneKeyboard()
        {
            try
            {
                // The keyboard is opened with the phone without "+" and a limit of 12 characters,
                // enough for "+" plus 11 digits if the cashier types it in.
                Phone = KeyboardHelper.ShowKeyboard(ViewManager, ViewModel.Window,
                    CultureHelper.GetCultureString("string_enter_phone_number_title"),
                    Phone.Replace("+", ""), 12);

                // An empty result means the input was cleared, so both fields are unlocked and the
                // cashier may choose phone or card again.
                if (string.IsNullOrWhiteSpace(Phone))
                {
                    IsPhoneEnabled = true;
                    IsCardNumberEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }

        }

        /// <summary>
        /// Открывает экранную клавиатуру для ввода номера карты гостя.
        /// </summary>
        public void ShowCardNumberKeyboard()
        {
            try
            {
                // Card input is limited to 10 characters.
                CardNumber = KeyboardHelper.ShowKeyboard(ViewManager, ViewModel.Window,
                    CultureHelper.GetCultureString("string_enter_card_number_title"),
                    CardNumber, 10);

                if (string.IsNullOrWhiteSpace(CardNumber))
                {
                    IsPhoneEnabled = true;
                    IsCardNumberEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }

        }

        /// <summary>
        /// Очищает введенные данные об госте.
        /// </summary>
        public void ClearingInputs()
        {
            // Setting a field to empty still goes through its setter and locks the other field, so
            // both flags are reset to true afterwards.
            Phone = string.Empty;
            CardNumber = string.Empty;

            IsPhoneEnabled = true;
            IsCardNumberEnabled = true;
        }

        /// <summary>
        /// Производит закрытие текущего представления.
        /// </summary>
        public void GoToBackPopUp()
            => PluginContext.ViewSession.ShowView(() => ActionSelectorView
            .Generator(_orderId, ViewManager, _onError, _operationService));

        /// <summary>
        /// Производит закрытие окна в случае возникновения ошибки,
        /// если переданы операции для совершения.
        /// </summary>
        public void ClosePopUp()
        {
            try
            {
                // Callers are told of the cancel through an OperationCanceledException; the
                // session is closed even if that callback throws.
                _onError?.Invoke(new OperationCanceledException());
            }
            finally
            {
                PluginContext.ViewSession.Close();
            }
        }

        /// <summary>
        /// Производит включение отображения загрузки
        /// и выполняет переход к информации о госте.
        /// </summary>
        public void GoToUserInfo()
            => RunLoadingOperation(LoadGuestAndShowUserInfo);

        /// <summary>
        /// Вызывается при получении сканером какого либо значения.
        /// Проверяет это значение на наличие в нем номера телефона или
        /// карты и заполняет соответствующее поле.
        /// </summary>
        /// <param name="value">Значение, полученное с баркод-сканера</param>
        public void OnBarcodeScanned(string value)
            => RunLoadingOperation(() =>
            {
                // Inputs are cleared first so a scan replaces whatever was typed; if the value
                // passes neither validator both fields stay empty and unlocked.
                try
                {
                    // Очищает все поля ввода.
                    ClearingInputs();

                    // Проверкана номер телефона.
                    if (new PhoneValidator().Validate(value).IsValid)
                        Phone = value;
                    // Проверка на номер карты.
                    else if (new CardNumberValidator().Validate(value).IsValid)
                        CardNumber = value;
                }
                // Если что-то пошло не так.
                catch (Exception ex)
                {
                    Log.Error(ex, "An attempt to process the scanned value failed with an error: {ErrorMessage}", ex.Message);
                }
                // В любом случае изменяет доступность кнопки продолжить.
                finally
                {
                    // The continue command's state depends on the fields, so it is re-evaluated on
                    // the window thread after every scan, whether it succeeded or not.
                    ClearLoadingMessage();
                    ViewModel.Window.Dispatcher.Invoke(() =>
                    {
                        (ViewModel as GuestCheckinViewModel).GoToUserInfoCommand.RaiseCanExecuteChanged();
                    });
                }
            });

        /// <summary>
        /// Производит каскад операций получения данных о госте и перехода
        /// к информации о госте.
        /// </summary>
        private void LoadGuestAndShowUserInfo()
        {
            // Phone is checked before card; since setting one locks the other, normally only one
            // of them is filled.
            var order = PluginContext.Operations.GetOrderById(_orderId);

            // Запрос информации о госте.
            SetLoadingMessage(CultureHelper.GetCultureString("string_request_information_about_guest"));

            // Если данные введены через телефон.
            if (!string.IsNullOrWhiteSpace(Phone))
            {
                // Получаем данные о госте.
                var userData = PluginContext.UserClient?.GetUserInfo(new KeyValuePair<Clients.SailPlay.Params.UserIdParam, object>(Clients.SailPlay.Params.UserIdParam.Phone, Phone))?.Data;

                // Проверка на корректность полученного ответа.
                if (userData == null || userData.Status != ResponceStatus.Ok)
                {
                    // Выводит сообщение об ошибке.
                    PluginContext.Operations.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_failed_get_user_phone_number_info"), Phone));
                    // On a failed lookup the method returns without binding data and stays on this
                    // view, so the cashier can correct the input.
                    return;
                }

                // Привязываем данные к заказу.
                order.SetCheckinData(global::Plugin.SailPlay.App.Models.CheckinData.Parse(userData), _operationService);
            }
            // Если с карты.
            else if (!string.IsNullOrWhiteSpace(CardNumber))
            {
                // Получаем данные о госте.
                var userData = PluginContext.UserClient?.GetUserInfo(new KeyValuePair<Clients.SailPlay.Params.UserIdParam, object>(Clients.SailPlay.Params.UserIdParam.Card, CardNumber))?.Data;

                // Проверка на корректность полученного ответа.
                if (userData == null || userData.Status != ResponceStatus.Ok)
                {
                    // Выводит сообщение об ошибке.
                    PluginContext.Operations.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_failed_get_user_card_number_info"), CardNumber));
                    return;
                }

                // Привязываем данные к заказу.
                order.SetCheckinData(global::Plugin.SailPlay.App.Models.CheckinData.Parse(userData), _operationService);
            }
            else // Если ни картой, ни телефоном.
            {
                // Neither key entered: the cashier gets a message and nothing is requested.
                PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_you_must_enter_phone_or_card_number"));
                return;
            }

            // Информация о госте.
            SetLoadingMessage(CultureHelper.GetCultureString("string_opening_information_about_guest"));

            // The guest info view is opened only after the checkin data is bound to the order, so
            // it reads the freshly stored data.
            PluginContext.ViewSession.ShowView(
                () => OrderGuestInfoView.Generator(_orderId, ViewManager, _onError, _operationService));
        }
    }
}
