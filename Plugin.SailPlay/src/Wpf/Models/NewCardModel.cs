namespace Plugin.SailPlay.App.Wpf.Models
{
    using System;
    using System.Collections.Generic;
    using System.Windows;

    using Serilog;

    using Clients.SailPlay.Enums;
    using Clients.SailPlay.Params;

    using Resto.Front.Api;
    using PluginContext = Plugin.SailPlay.PluginContext;
    using Resto.Front.Api.UI;
    using Resto.Front.Api.Data.Orders;

    using Plugin.SailPlay.App.Extensions;
    using Plugin.SailPlay.App.Extensions.Order.SailPlay;
    using Plugin.SailPlay.App.Helpers;
    using Plugin.SailPlay.App.Models;
    using Plugin.SailPlay.App.Validators;
    using Plugin.SailPlay.App.Wpf.Base;
    using Plugin.SailPlay.App.Wpf.Views;

    /// <summary>
    /// An object that implements methods for issuing a new card.
    /// </summary>
    internal class NewCardModel
        : BaseModel
    {
        /// <summary>
        /// Order ID.
        /// </summary>
        public readonly Guid? _orderId;

        /// <summary>
        /// Permits interaction with views.
        /// </summary>
        private readonly IViewManager _viewManager;

        /// <summary>
        /// Processes and outputs an error if it is generated.
        /// </summary>
        private readonly Action<Exception> _onError;

        /// <summary>
        /// Sending messages via SMS.
        /// </summary>
        private readonly SailPlaySmsHelper _smsHelper;

        /// <summary>
        /// Provides service operations.
        /// </summary>
        private readonly IOperationService _operationService;


        /// <summary>
        /// The number of seconds before sending the message.
        /// </summary>
        private int _numberSecondsBeforeSending;

        /// <summary>
        /// Phone number.
        /// </summary>
        private string _phone;

        /// <summary>
        /// SMS code.
        /// </summary>
        private string _code;

        /// <summary>
        /// Number of the created card.
        /// </summary>
        private string _cardNumber;

        /// <summary>
        /// Text on the resend button.
        /// </summary>
        private string _resendButtonText;

        /// <summary>
        /// Standard text of the resend button.
        /// </summary>
        private static string SendSmsButtonDefaultText
            => CultureHelper.GetCultureString("string_send_sms_code");

        /// <summary>
        /// Gets or sets the number of seconds before sending the message.
        /// </summary>
        public int NumberSecondsBeforeSending
        {
            get => _numberSecondsBeforeSending;
            set
            {
                _numberSecondsBeforeSending = value;

                // A positive value shows the countdown on the resend button, and zero or a
                // negative value restores the default send text.
                if (_numberSecondsBeforeSending > 0)
                {
                    ResendButtonText = string.Format(
                        CultureHelper.GetCultureString("string_seconds"),
                        _numberSecondsBeforeSending);
                }
                else
                {
                    ResendButtonText = SendSmsButtonDefaultText;
                }

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the phone number.
        /// </summary>
        public string Phone
        {
            get => _phone;
            set
            {
                _phone = value;
                // Changing the number resets the countdown and clears the entered code, so a code
                // sent to another number cannot confirm this one.
                NumberSecondsBeforeSending = 0;
                Code = string.Empty;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the sms code.
        /// </summary>
        public string Code
        {
            get => _code;
            set
            {
                _code = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the created card number.
        /// </summary>
        public string CardNumber
        {
            get => _cardNumber;
            set
            {
                _cardNumber = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the text on the resend button.
        /// </summary>
        public string ResendButtonText
        {
            get => _resendButtonText;
            set
            {
                _resendButtonText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NewCardModel"/> class.
        /// Sets a new instance of the object.
        /// </summary>
        public NewCardModel()
        {
            NumberSecondsBeforeSending = 0;
            _phone = string.Empty;
            _code = string.Empty;
            _cardNumber = string.Empty;
            ResendButtonText = SendSmsButtonDefaultText;
            // This parameterless constructor passes no countdown callback and leaves the order,
            // view manager and error handler unset.
            _smsHelper = new SailPlaySmsHelper(null);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NewCardModel"/> class.
        /// Sets a new instance of the object.
        /// </summary>
        /// <param name="orderId">Order ID.</param>
        /// <param name="viewManager">An object that implements interaction with views.</param>
        /// <param name="onError">Provides a callback to be called if an error occurred.</param>
        /// <param name="operationService">Object implemented by the service operations interface.</param>
        public NewCardModel(
            Guid? orderId,
            IViewManager viewManager,
            Action<Exception> onError,
            IOperationService operationService)
        {
            _operationService = operationService;

            _viewManager = viewManager;
            // With no view manager, the action selector is shown instead. This reads
            // orderId.Value, so a null order ID throws here.
            if (_viewManager == null)
            {
                PluginContext.ViewSession.ShowView(
                    () => ActionSelectorView.Generator(orderId.Value, _viewManager, onError, _operationService));
            }

            _orderId = orderId;

            _onError = onError;
            NumberSecondsBeforeSending = 0;
            _phone = string.Empty;
            _code = string.Empty;
            _cardNumber = string.Empty;
            ResendButtonText = SendSmsButtonDefaultText;

            _smsHelper = new SailPlaySmsHelper(
                (int secondsLeft) => NumberSecondsBeforeSending = secondsLeft);
        }

        /// <summary>
        /// Closes pop-up window.
        /// </summary>
        public void ClosePopUp()
        {
            try
            {
                // Cancellation goes to the caller as an OperationCanceledException, and the
                // session is closed even if the handler throws.
                _onError?.Invoke(new OperationCanceledException());
            }
            finally
            {
                PluginContext.ViewSession.Close();
            }
        }

        /// <summary>
        /// Shows the keyboard for phone number input.
        /// </summary>
        public void ShowPhoneKeyboard()
        {
            try
            {
                // Any "+" is removed before editing, and input is capped at 12 characters.
                Phone = KeyboardHelper.ShowKeyboard(
                    _viewManager,
                    ViewModel.Window,
                    CultureHelper.GetCultureString("string_enter_phone_number_title"),
                    Phone.Replace("+", ""),
                    12);
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
        }

        /// <summary>
        /// Shows the keyboard to enter the code from the SMS.
        /// </summary>
        public void ShowSmsCodeKeyboard()
        {
            try
            {
                Code = KeyboardHelper.ShowKeyboard(
                    _viewManager,
                    ViewModel.Window,
                    CultureHelper.GetCultureString("string_enter_code_from_sms"),
                    Code,
                    4);
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
        }

        /// <summary>
        /// Shows the keyboard to enter the card number.
        /// </summary>
        public void ShowCardNumberKeyboard()
        {
            try
            {
                CardNumber = KeyboardHelper.ShowKeyboard(
                    _viewManager,
                    ViewModel.Window,
                    CultureHelper.GetCultureString("string_enter_card_number_title"),
                    CardNumber,
                    10);
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
        }

        /// <summary>
        /// Clears the input fields of the form.
        /// </summary>
        public void ClearingInput()
        {
            Phone = string.Empty;
        }

        /// <summary>
        /// Goes to the previous action.
        /// </summary>
        public void GoToBack()
        {
            if (!_orderId.HasValue)
            {
                ViewModel.Window.Close();
            }
            else
            {
                PluginContext.ViewSession.ShowView(
                    () => ActionSelectorView.Generator(_orderId.Value, _viewManager, _onError, _operationService));
            }
        }

        /// <summary>
        /// Performs a new card registration operation.
        /// </summary>
        public void NewCardRegistration()
        {
            RunLoadingOperation(() =>
            {
                try
                {
                    SetLoadingMessage(CultureHelper.GetCultureString("string_checking_existing_guests"));

                    RestSharp.RestResponse<Clients.SailPlay.Models.UserData> response =
                        PluginContext.UserClient.GetUserInfo(
                            new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, _phone));

                    if (response == null)
                    {
                        PluginContext.Operations
                            .AddErrorMessage(CultureHelper.GetCultureString("string_failed_to_register_new_guest_card"));
                        return;
                    }

                    if (!response.IsSuccessful)
                    {
                        PluginContext.Operations
                            .AddErrorMessage(CultureHelper.GetCultureString("string_failed_to_register_new_guest_card"));
                        return;
                    }

                    Clients.SailPlay.Models.UserData content = response.Data;

                    bool isUserFound = content?.Status == ResponceStatus.Ok;

                    // A card can only be issued to a guest who already has an account for this
                    // phone.
                    if (!isUserFound)
                    {
                        PluginContext.Operations
                            .AddErrorMessage(string.Format(
                                CultureHelper.GetCultureString("string_account_not_found_for_number"),
                                _phone));
                        return;
                    }

                    SetLoadingMessage(CultureHelper.GetCultureString("string_card_issuance"));

                    // A card-only account is created first. A failure here is reported as the card
                    // number already being taken.
                    content = PluginContext.UserClient.CreateUser(
                        new Dictionary<UserIdParam, object>
                        {
                            { UserIdParam.PhoneOrCard, _cardNumber }
                        }).Data;

                    if (content?.Status != ResponceStatus.Ok)
                    {
                        PluginContext.Operations
                            .AddErrorMessage(string.Format(
                                CultureHelper.GetCultureString("string_card_number_is_already_taken"),
                                _cardNumber));
                        return;
                    }

                    // The card account is merged into the phone account. If the merge fails, the
                    // card-only account created above remains.
                    content = PluginContext.UserClient.MergeUsers(
                        new KeyValuePair<FromUserParam, object>(FromUserParam.Card, _cardNumber),
                        new KeyValuePair<ToUserParam, object>(ToUserParam.Phone, _phone)).Data;

                    if (content?.Status != ResponceStatus.Ok)
                    {
                        PluginContext.Operations
                            .AddErrorMessage(
                                CultureHelper.GetCultureString("string_failed_to_register_new_guest_card"));
                        return;
                    }

                    PluginContext.Operations
                        .AddNotificationMessage(CultureHelper.GetCultureString("string_new_card_registered"));

                    if (_orderId.HasValue)
                    {
                        IOrder order = PluginContext.Operations.GetOrderById(_orderId.Value);
                        // The guest is fetched again so the check-in uses the profile after the
                        // merge, not the data returned by the merge call.
                        response = PluginContext.UserClient.GetUserInfo(
                            new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, _phone));
                        content = response.Data;

                        if (content?.Status != ResponceStatus.Ok)
                        {
                            PluginContext.Operations
                                .AddErrorMessage(string.Format(
                                    CultureHelper.GetCultureString("string_failed_to_get_information_about_user_number"),
                                    _phone));
                            return;
                        }

                        order.SetCheckinData(CheckinData.Parse(content), _operationService);
                    }

                    // With an order and all three names filled, the order guest info is shown;
                    // without an order ID, content still holds the merge result here.
                    if (_orderId.HasValue
                        && !string.IsNullOrWhiteSpace(content.FirstName)
                        && !string.IsNullOrWhiteSpace(content.LastName)
                        && !string.IsNullOrWhiteSpace(content.MiddleName))
                    {
                        PluginContext.ViewSession.ShowView(
                            () => OrderGuestInfoView.Generator(
                                _orderId.Value,
                                _viewManager,
                                _onError,
                                _operationService));
                    }
                    else
                    {
                        // Otherwise the profile view is opened with the nullable order ID, so this
                        // path works without an order.
                        PluginContext.ViewSession.ShowView(
                            () => GuestProfileView.Generator(
                                _phone,
                                _orderId,
                                _viewManager,
                                _onError,
                                _operationService));
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e, e.Message);
                    PluginContext.Operations
                        .AddErrorMessage(
                            string.Format(
                                CultureHelper.GetCultureString("string_failed_to_issue_new_card"),
                                e.Message));
                }
            });
        }

        /// <summary>
        /// Checks if complete new card registration is possible.
        /// </summary>
        /// <returns>Returns true if complete new card registration is possible, otherwise - false.</returns>
        public bool CanNewCardRegistration()
        {
            try
            {
                // The SMS code is checked first, then the phone and card number must both pass
                // validation. A null helper counts as false.
                return _smsHelper?.SmsCodeCheck(_code) == true
                       && new PhoneValidator().Validate(Phone).IsValid
                       && new CardNumberValidator().Validate(CardNumber).IsValid;
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
                return false;
            }
        }

        /// <summary>
        /// Sends an SMS code.
        /// </summary>
        public void SendSmsCode()
        {
            try
            {
                _smsHelper.SendAndGetSmsCode(_phone);
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
        }

        /// <summary>
        /// Frees resources, deletes event handlers.
        /// </summary>
        /// <param name="disposing">Release flag for managed resources</param>
        protected override void Dispose(bool disposing)
        {
            // The SMS helper is released only on explicit disposal.
            if (disposing)
            {
                _smsHelper?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
