namespace Plugin.SailPlay.App.Wpf.Models
{
    // Standart.
    using System;
    using System.Collections.Generic;
    using System.Linq;

    // External.
    using Clients.SailPlay.Enums;
    using Serilog;

    // Project.
    using Base;
    using Clients.SailPlay.Models;
    using Plugin.SailPlay.App.Extensions;
    using Plugin.SailPlay.App.Extensions.Order.SailPlay;
    using global::Plugin.SailPlay.App.Helpers;
    using Resto.Front.Api;
    using PluginContext = Plugin.SailPlay.PluginContext;
    using Resto.Front.Api.UI;
    using Clients.SailPlay.Params;

    /// <summary>
    /// Модель представления для профиля гостя.
    /// </summary>
    internal class GuestProfileModel : BaseModel
    {
        /// <summary>Телефон гостя</summary>
        private readonly string _phone;
        /// <summary>Дата рождения гостя</summary>
        private string _birthDate = string.Empty;

        /// <summary>Пол гостя</summary>
        private Gender _gender = Gender.Female;

        /// <summary>Имя гостя</summary>
        private string _firstName = string.Empty;

        /// <summary>Фамилия гостя</summary>
        private string _lastName = string.Empty;

        /// <summary>Отчество гостя</summary>
        private string _middleName = string.Empty;

        /// <summary>Идентификатор заказа</summary>
        private Guid? _orderId;

        /// <summary>Менеджер представлений</summary>
        private readonly IViewManager _viewManager;

        /// <summary>Выполняемое операция при возникновении ошибки</summary>
        private readonly Action<Exception> _onError;

        /// <summary>Сервис для работы с заказами</summary>
        private readonly IOperationService _operationService;

        /// <summary>
        /// Дата рождения гостя
        /// </summary>
        public string BirthDate
        {
            // BirthDate holds digits only in "ddMMyyyy" form, e.g. "05031990"; dots typed on the
            // keyboard are stripped before it is stored.
            get => _birthDate;
            set
            {
                if (_birthDate != value)
                {
                    _birthDate = value;
                    OnPropertyChanged(nameof(BirthDate));
                }
            }
        }

        /// <summary>
        /// Пол гостя
        /// </summary>
        public Gender Gender
        {
            get => _gender;
            set
            {
                if (_gender != value)
                {
                    _gender = value;
                    OnPropertyChanged(nameof(Gender));
                }
            }
        }

        /// <summary>
        /// Имя гостя
        /// </summary>
        public string FirstName
        {
            get => _firstName;
            set
            {
                if (_firstName != value)
                {
                    _firstName = value;
                    OnPropertyChanged(nameof(FirstName));
                }
            }
        }

        /// <summary>
        /// Фамилия гостя
        /// </summary>
        public string LastName
        {
            get => _lastName;
            set
            {
                if (_lastName != value)
                {
                    _lastName = value;
                    OnPropertyChanged(nameof(LastName));
                }
            }
        }

        /// <summary>
        /// Отчество гостя
        /// </summary>
        public string MiddleName
        {
            get => _middleName;
            set
            {
                if (_middleName != value)
                {
                    _middleName = value;
                    OnPropertyChanged(nameof(MiddleName));
                }
            }
        }

        /// <summary>
        /// Правильное отображение ввода даты рождения.
        /// </summary>
        public string CorrectBirthDate
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_birthDate))
                    return null;

                // Assumes at least 8 characters; a shorter value throws IndexOutOfRangeException,
                // which IsValidDate catches. "05031990" gives "1990-03-05".
                var day = string.Join("", _birthDate[0], _birthDate[1]);
                var month = string.Join("", _birthDate[2], _birthDate[3]);
                var year = string.Join("", _birthDate[4], _birthDate[5], _birthDate[6], _birthDate[7]);

                return $"{year}-{month}-{day}";
            }
        }

        /// <summary>
        /// Правильность ввода даты рождения.
        /// </summary>
        public bool IsValidDate
        {
            get
            {
                // Empty, longer than 8, unparsable, or today and later all count as invalid; only
                // a date strictly before now passes.
                if (string.IsNullOrWhiteSpace(_birthDate))
                    return false;

                // Проверка на выход за рамки ввода даты.
                if (_birthDate.Length > 8)
                    return false;

                try
                {
                    var date = DateTime.Parse(CorrectBirthDate);
                    var now = DateTimeOffset.Now;

                    // Проверка правильности ввода даты.
                    return date < now.DateTime;
                } // Перехватывает не верный ввод даты.
                catch (IndexOutOfRangeException) { return false; }
                catch (FormatException) { return false; }
            }
        }

        /// <summary>
        /// Создает пустую модель представления для профиля гостя.
        /// </summary>
        public GuestProfileModel() : base() { }

        /// <summary>
        /// Создает модель представления для профиля гостя.
        /// </summary>
        /// <param name="phone">Номер телефона гостя</param>
        /// <param name="orderId">Идентификатор заказа</param>
        /// <param name="viewManager">Менеджер представлений в iiko</param>
        /// <param name="onError">Delegate с операциями при возникновении ошибки</param>
        /// <param name="operationService">Сервис для работы с заказами</param>
        public GuestProfileModel(string phone, Guid? orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
        {
            // If no view manager is given, the action selector view is shown; this casts orderId,
            // so a null order id here would throw.
            _operationService = operationService;
            _viewManager = viewManager;
            if (_viewManager == null)
            {
                PluginContext.ViewSession.ShowView(() => Views.ActionSelectorView.Generator((Guid)orderId, viewManager, onError, _operationService));
            }
            _phone = phone;
            _orderId = orderId;
            _onError = onError;
            // The guest is loaded by phone in the background with a loading message shown; on
            // failure the fields keep their empty defaults.
            RunLoadingOperation(() =>
            {
                SetLoadingMessage(CultureHelper.GetCultureString("string_getting_information_about_guest"));
                LoadUserInfo();
            });
        }

        /// <summary>
        /// Открывает экранную клавиатуру для ввода даты рождения гостя.
        /// </summary>
        public void ShowBirthDateKeyboard()
        {
            try
            {
                // The keyboard allows 10 characters so a date with dots, "05.03.1990", fits before
                // the dots are removed.
                var birthDate = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window, CultureHelper.GetCultureString("string_enter_guest_date_birth"), BirthDate, 10);
                birthDate = birthDate?.Replace(".", "");
                // A null keyboard result keeps the current date instead of clearing it.
                BirthDate = birthDate ?? BirthDate;
                // An invalid date is reported and then cleared, so an invalid date is never left
                // in the field.
                if (!IsValidDate)
                {
                    PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_invalid_date_entered"));
                    BirthDate = string.Empty;
                }
            } // Ошибка при вводе даты.
            catch (Exception ex)
            {
                // Any other input failure is treated the same as an invalid date and clears the
                // field.
                PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_invalid_date_entered"));
                Log.Error(ex, ex.Message);
                BirthDate = string.Empty;
            }
        }

        /// <summary>
        /// Открывает экранную клавиатуру для ввода имени гостя.
        /// </summary>
        public void ShowFirstNameKeyboard()
        {
            try
            {
                FirstName = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window, CultureHelper.GetCultureString("string_enter_guest_name"), FirstName, 25);
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Открывает экранную клавиатуру для ввода фамилии гостя.
        /// </summary>
        public void ShowLastNameKeyboard()
        {
            try
            {
                LastName = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window, CultureHelper.GetCultureString("string_enter_guest_last_name"), LastName, 25);
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Выбор мужского пола для гостя.
        /// </summary>
        public void MaleSelect() => Gender = Gender.Male;

        /// <summary>
        /// Выбор женского пола для гостя.
        /// </summary>
        public void FemaleSelect() => Gender = Gender.Female;

        /// <summary>
        /// Производит закрытие окна в случае возникновения ошибки,
        /// если переданы операции для совершения.
        /// </summary>
        public void ClosePopUp()
        {
            try
            {
                _onError?.Invoke(new OperationCanceledException());
            }
            finally
            {
                PluginContext.ViewSession.Close();
            }
        }

        /// <summary>
        /// Производит сохранение изменений о пользователе.
        /// </summary>
        public void Save()
            => RunLoadingOperation(SaveUserData);

        /// <summary>
        /// Производит загрузку данных о пользователе.
        /// </summary>
        private void LoadUserInfo()
        {
            // Получаем данные о госте.
            var userData = PluginContext.UserClient?.GetUserInfo(new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, _phone))?.Data;

            // Проверка на корректность полученного ответа.
            if (userData == null || userData.Status != ResponceStatus.Ok)
            {
                // Выводит сообщение об ошибке.
                PluginContext.Operations.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_failed_to_get_information_about_user_number"), _phone));
                return;
            }

            // Убирает не определенный пол.
            Gender = userData.Sex == Gender.None ? Gender.Female : userData.Sex;

            // Сохраняeм данные о пользователе.
            FirstName = userData.FirstName;
            // Undefined gender was already mapped to Female above, because the form offers only
            // Male and Female.
            LastName = userData.LastName;
            MiddleName = userData.MiddleName;
            // Stored as "ddMMyyyy" to match the keyboard input form; CorrectBirthDate turns it
            // back into "yyyy-MM-dd" when saving.
            BirthDate = userData.BirthDate?.ToString("ddMMyyyy") ?? string.Empty;
        }

        /// <summary>
        /// Производит сохранение данных.
        /// </summary>
        private void SaveUserData()
        {
            // Сообщения для передачи информации.
            SetLoadingMessage(CultureHelper.GetCultureString("string_saving_information_about_guest"));

            // Заполняет данные о госте.
            var userData = PluginContext.UserClient.UpdateUser(
                    new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, _phone),
                    new Dictionary<UpdateUserParam, object>
                    {
                        { UpdateUserParam.BirthDate, CorrectBirthDate },
                        { UpdateUserParam.Lastname, LastName },
                        { UpdateUserParam.Firstname, FirstName },
                        { UpdateUserParam.Middlename, MiddleName },
                        { UpdateUserParam.Sex, Gender }
                    })?.Data;

            // Проверка на корректность полученного ответа.
            if (userData == null || userData.Status != ResponceStatus.Ok)
            {
                // Выводит сообщение об ошибке.
                PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_failed_to_save_user_data"));
                // On a failed save the view stays open with the entered data, so the cashier can
                // retry.
                return;
            }

            // Если открытие стандартного представления.
            if (_orderId == null)
                PluginContext.ViewSession.Close();
            // Если открытие стандартного представления для заказа.
            else
            {
                // With an order id, the saved profile is rebound to the order as checkin data and
                // the guest info view opens; without one the session just closes.
                var order = PluginContext.Operations.GetOrderById(_orderId.Value);

                // Привязываем данные к заказу.
                order.SetCheckinData(global::Plugin.SailPlay.App.Models.CheckinData.Parse(userData), _operationService);

                // Открывает представление информации о госте.
                PluginContext.ViewSession.ShowView(
                    () => Views.OrderGuestInfoView.Generator(_orderId.Value, _viewManager, _onError, _operationService));
            }
        }
    }
}
