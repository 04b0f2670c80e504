/*
 * View model for the guest registration form. It collects a phone number, an SMS code and an
 * optional card number through on-screen keyboards, and it allows registration only when the phone
 * is valid and the SMS helper accepts the code. Registration runs as a loading operation that
 * looks the guest up by phone. It then creates an account by phone, creates one with a card, or
 * creates a card account and merges it into the existing phone account. On success with an order
 * ID, it writes check-in data to the order and shows the guest profile. Countdown values from the
 * SMS helper flow through NumberSecondsBeforeSending into the resend button text.
 */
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

    using Plugin.SailPlay.App.Extensions;
    using Plugin.SailPlay.App.Extensions.Order.SailPlay;
    using Plugin.SailPlay.App.Helpers;
    using Plugin.SailPlay.App.Models;
    using Plugin.SailPlay.App.Validators;
    using Plugin.SailPlay.App.Wpf.Base;
    using Plugin.SailPlay.App.Wpf.Views;

    /// <summary>
    /// An object that implements the user registration methods.
    /// </summary>
    internal class GuestRegistrationModel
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
        /// Phone number of the guest being registered.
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

                // A positive value shows the localized seconds text with the number inserted, for
                // example 30 becomes the "string_seconds" format filled with 30. Zero or a
                // negative value restores the default send-code text, so the button label returns
                // once the value drops to 0.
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
        /// Gets or sets the phone number of the guest being registered.
        /// </summary>
        public string Phone
        {
            get => _phone;
            set
            {
                _phone = value;
                // Changing the phone resets the countdown to 0 and clears the typed code, so a
                // code entered for the previous number does not stay with the new one. This
                // happens on every assignment, even when the new value equals the old one.
                NumberSecondsBeforeSending = 0;
                Code = string.Empty;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the SMS code.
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
        /// Initializes a new instance of the <see cref="GuestRegistrationModel"/> class.
        /// Sets a new instance of the object.
        /// </summary>
        public GuestRegistrationModel()
        {
            // Goes through the property setter rather than the field so that ResendButtonText is
            // also initialized.
            NumberSecondsBeforeSending = 0;
            _phone = string.Empty;
            _code = string.Empty;
            _cardNumber = string.Empty;
            ResendButtonText = SendSmsButtonDefaultText;
            // The parameterless constructor gives the SMS helper a null callback, so no countdown
            // reaches this model. _orderId, _viewManager, _onError and _operationService stay
            // unset here.
            _smsHelper = new SailPlaySmsHelper(null);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GuestRegistrationModel"/> class.
        /// Sets a new instance of the object.
        /// </summary>
        /// <param name="orderId">Order ID.</param>
        /// <param name="viewManager">An object that implements interaction with views.</param>
        /// <param name="onError">Provides a callback to be called if an error occurred.</param>
        /// <param name="operationService">Object implemented by the service operations interface.</param>
        public GuestRegistrationModel(
            Guid? orderId,
            IViewManager viewManager,
            Action<Exception> onError,
            IOperationService operationService)
        {
            // Assigned before the null check because the navigation lambda below reads this field.
            _operationService = operationService;

            // With no view manager, the action selector is shown instead, and that view also
            // receives the null manager. orderId.Value is read inside the lambda, so it requires a
            // non-null order ID when the view is generated. Construction continues afterwards and
            // still fills every field.
            if (viewManager == null)
            {
                PluginContext.ViewSession.ShowView(
                    () => ActionSelectorView.Generator(orderId.Value, viewManager, onError, _operationService));
            }

            _orderId = orderId;
            _viewManager = viewManager;
            _onError = onError;

            NumberSecondsBeforeSending = 0;
            _phone = string.Empty;
            _code = string.Empty;
            _cardNumber = string.Empty;
            ResendButtonText = SendSmsButtonDefaultText;

            // The helper reports the seconds left through this callback. Routing the value through
            // NumberSecondsBeforeSending keeps ResendButtonText and its change notification in
            // sync.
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
                // Cancellation is reported to the caller as an OperationCanceledException. The
                // finally block closes the view session even if the callback throws.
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
                // The "+" is removed from the current value before it is offered for editing. The
                // result goes through the Phone setter, so the code and countdown are reset after
                // every keyboard use, even when the number is unchanged.
                Phone = KeyboardHelper.ShowKeyboard(
                    _viewManager,
                    ViewModel.Window,
                    CultureHelper.GetCultureString("string_enter_phone_number_title"),
                    Phone.Replace("+", ""),
                    12);
            }
            catch (Exception e)
            {
                // Keyboard failures are only logged. Because the assignment never happens, the
                // field keeps its previous value.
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
                // The last argument differs per field: 4 here, 12 for the phone and 10 for the
                // card number.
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
                // The card number is optional for registration. If it fails CardNumberValidator,
                // Registration ignores it and creates the account by phone only, unless the guest
                // already exists.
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
            // Only Phone is assigned. Through its setter this also clears Code and the countdown,
            // but CardNumber keeps its value.
            Phone = string.Empty;
        }

        /// <summary>
        /// Goes to the previous action.
        /// </summary>
        public void GoToBack()
        {
            // Without an order there is nothing to return to, so the window itself is closed. With
            // an order, the action selector for that order is shown again.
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
        /// Initializes the guest registration operation.
        /// </summary>
        public void Registration()
        {
            // The whole flow runs inside RunLoadingOperation. SetLoadingMessage updates the
            // progress text before each remote call.
            RunLoadingOperation(() =>
            {
                try
                {
                    SetLoadingMessage(CultureHelper.GetCultureString("string_checking_existing_guests"));

                    RestSharp.RestResponse<Clients.SailPlay.Models.UserData> response =
                        PluginContext.UserClient.GetUserInfo(
                            new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, _phone));

                    // A missing response and an unsuccessful one end the same way: the generic
                    // creation-failed message, and no account is touched.
                    if (response == null)
                    {
                        PluginContext.Operations
                            .AddErrorMessage(CultureHelper.GetCultureString("string_failed_to_create_guest_account"));
                        return;
                    }

                    if (!response.IsSuccessful)
                    {
                        PluginContext.Operations
                            .AddErrorMessage(CultureHelper.GetCultureString("string_failed_to_create_guest_account"));
                        return;
                    }

                    Clients.SailPlay.Models.UserData content = response.Data;

                    // A guest counts as found only when the lookup body has status Ok, so a null
                    // body counts as not found. Together with card validity this picks one of four
                    // branches: create by phone, create with phone and card, link a new card, or
                    // reject because the number is taken.
                    bool isUserFound = content?.Status == ResponceStatus.Ok;

                    bool isCardNumberInvalid = !new CardNumberValidator().Validate(CardNumber).IsValid;

                    if (!isUserFound && isCardNumberInvalid)
                    {
                        SetLoadingMessage(CultureHelper.GetCultureString("string_create_guest_by_phone_number"));

                        // Not found and no valid card: the account is created from the phone
                        // alone. Its response body replaces content, which is later parsed into
                        // the order's check-in data.
                        content =
                            PluginContext.UserClient.CreateUser(
                                new Dictionary<UserIdParam, object>
                                {
                                    { UserIdParam.Phone, _phone }
                                }).Data;

                        if (content?.Status != ResponceStatus.Ok)
                        {
                            PluginContext.Operations
                                .AddErrorMessage(
                                    CultureHelper.GetCultureString("string_failed_to_create_guest_account"));
                            return;
                        }

                        PluginContext.Operations
                            .AddNotificationMessage(CultureHelper.GetCultureString(
                                "string_guest_registered_successfully"));
                    }
                    else if (!isUserFound && !isCardNumberInvalid)
                    {
                        SetLoadingMessage(
                            CultureHelper.GetCultureString("string_creating_guest_by_phone_number_with_attached_card"));

                        // Not found with a valid card: one CreateUser call receives both
                        // identifiers. A failure here shows the account-not-created text rather
                        // than the generic creation-failed one.
                        content = PluginContext.UserClient.CreateUser(
                            new Dictionary<UserIdParam, object>
                            {
                                { UserIdParam.Phone, _phone },
                                { UserIdParam.PhoneOrCard, _cardNumber }
                            }).Data;

                        if (content?.Status == ResponceStatus.Ok)
                            PluginContext.Operations
                                .AddNotificationMessage(
                                    CultureHelper.GetCultureString("string_guest_registered_successfully"));
                        else
                        {
                            PluginContext.Operations
                                .AddErrorMessage(CultureHelper.GetCultureString("string_account_has_not_been_created"));
                            return;
                        }
                    }
                    else if (isUserFound && !isCardNumberInvalid)
                    {
                        SetLoadingMessage(CultureHelper.GetCultureString("string_linking_new_card_to_guest"));

                        // Found with a valid card: the card is first registered as its own user
                        // and kept in cardUser, so content is not overwritten if this step fails.
                        Clients.SailPlay.Models.UserData cardUser =
                            PluginContext.UserClient.CreateUser(
                                new Dictionary<UserIdParam, object>
                                {
                                    { UserIdParam.PhoneOrCard, _cardNumber }
                                }).Data;

                        if (cardUser?.Status != ResponceStatus.Ok)
                        {
                            PluginContext.Operations
                                .AddErrorMessage(CultureHelper.GetCultureString("string_account_has_not_been_created"));
                            return;
                        }

                        // The card user is then merged into the phone user. content takes the
                        // merge result, and that result is what gets attached to the order.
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
                    }
                    else
                    {
                        // Found with an invalid or empty card leaves nothing to create, so the
                        // phone is reported as already taken and the flow stops.
                        Log.Error("Unable to create an account for {Phone} because the number is already taken.",
                            _phone);
                        PluginContext.Operations
                            .AddErrorMessage(string.Format(
                                CultureHelper.GetCultureString("string_unable_to_create_an_account_because_number_is_already_taken"),
                                _phone));
                        return;
                    }

                    // Reached only after one of the three creating branches succeeded, because
                    // every failure path returns earlier.
                    if (_orderId.HasValue)
                    {
                        SetLoadingMessage(CultureHelper.GetCultureString("string_adding_guest_to_order"));
                        Resto.Front.Api.Data.Orders.IOrder order = PluginContext.Operations.GetOrderById(_orderId.Value);
                        // The check-in data comes from the create or merge response held in
                        // content, not from a fresh lookup by phone.
                        order.SetCheckinData(CheckinData.Parse(content), _operationService);

                        // The profile view is opened by phone for the same order, with the same
                        // view manager, error callback and operation service passed on.
                        PluginContext.ViewSession.ShowView(() =>
                            GuestProfileView.Generator(
                                _phone,
                                _orderId.Value,
                                _viewManager,
                                _onError,
                                _operationService));
                    }
                    else
                    {
                        // Without an order ID there is no order to attach the guest to. The
                        // not-created message is shown and an error is logged, even though the
                        // remote create or merge calls above have already run.
                        PluginContext.Operations
                            .AddErrorMessage(CultureHelper.GetCultureString("string_account_has_not_been_created"));
                        Log.Error("The account has not been created. Order ID is empty.");
                    }
                }
                catch (Exception e)
                {
                    // Any exception in the flow is logged and turned into the generic not-created
                    // message instead of propagating out of the loading operation.
                    Log.Error(e, e.Message);
                    PluginContext.Operations
                        .AddErrorMessage(CultureHelper.GetCultureString("string_account_has_not_been_created"));
                }
            });
        }

        /// <summary>
        /// Checks if complete registration is possible.
        /// </summary>
        /// <returns>Returns true if complete registration is possible, otherwise - false.</returns>
        public bool CanRegistration()
        {
            try
            {
                // Both checks must pass. A null helper makes the second comparison false, and any
                // exception from a validator or the code check also disables registration.
                return new PhoneValidator().Validate(Phone).IsValid
                       && _smsHelper?.SmsCodeCheck(_code) == true;
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
                return false;
            }
        }

        /// <summary>
        /// Sends an SMS code to the guest.
        /// </summary>
        public void SendSmsCode()
        {
            try
            {
                // Send failures are only logged. The user sees no message from this method, and
                // the countdown depends on the helper's callback.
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
        /// <param name="disposing">Release flag for managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The SMS helper is released only on explicit disposal. Base cleanup runs in both
            // cases and always after the helper.
            if (disposing)
            {
                _smsHelper?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
