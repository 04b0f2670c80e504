/*
 * Drives a guest registration pop-up over a GuestRegistrationModel: phone, SMS code and card
 * number fields, a resend countdown and its button text. Commands forward to the model, and their
 * enable conditions decide when clearing, going back, sending a code and registering are allowed.
 */
using Plugin.SailPlay.App.Validators;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models;

namespace Plugin.SailPlay.App.Wpf.ViewModels
{
    internal class GuestRegistrationViewModel : BaseViewModel
    {
        public new GuestRegistrationModel Model =>
            base.Model as GuestRegistrationModel;

        /// <summary>
        /// Reads 0 without a model; SendCodeButtonCommand is enabled only while this is 0.
        /// </summary>
        public int NumberSecondsBeforeSending
        {
            get => Model?.NumberSecondsBeforeSending ?? 0;
            set => Model.NumberSecondsBeforeSending = value;
        }

        public string Phone
        {
            get => Model?.Phone;
            set => Model.Phone = value;
        }

        public string Code
        {
            get => Model?.Code;
            set => Model.Code = value;
        }

        public string CardNumber
        {
            get => Model?.CardNumber;
            set => Model.CardNumber = value;
        }

        public string ResendButtonText
        {
            get => Model?.ResendButtonText;
            set => Model.ResendButtonText = value;
        }

        public RelayCommand CloseCommand => new RelayCommand(delegate (object _)
        {
            Model?.ClosePopUp();
        });

        public RelayCommand ShowPhoneKeyboardCommand => new RelayCommand(delegate (object _)
        {
            Model?.ShowPhoneKeyboard();
        });

        public RelayCommand ShowSmsCodeKeyboardCommand => new RelayCommand(delegate (object _)
        {
            Model?.ShowSmsCodeKeyboard();
        });

        public RelayCommand ShowCardNumberKeyboardCommand => new RelayCommand(delegate (object _)
        {
            Model?.ShowCardNumberKeyboard();
        });

        public RelayCommand ClearingInputCommand => new RelayCommand(delegate (object _)
        {
            Model?.ClearingInput();
        }, (object _) => !string.IsNullOrEmpty(Phone));

        /// <summary>
        /// Back is offered only when the model carries an order id.
        /// </summary>
        public RelayCommand BackCommand => new RelayCommand(delegate (object _)
        {
            Model?.GoToBack();
        }, (object _) => Model?._orderId != null);

        /// <summary>
        /// Registration is enabled only when the model's CanRegistration says so, and stays
        /// disabled with no model.
        /// </summary>
        public RelayCommand RegButtonCommand => new RelayCommand(delegate (object _)
        {
            Model?.Registration();
        }, (object _) => Model?.CanRegistration() ?? false);

        /// <summary>
        /// Needs both a zero countdown and a phone that passes a freshly built PhoneValidator; for
        /// example, with 30 seconds left even a valid phone leaves the button disabled.
        /// </summary>
        public RelayCommand SendCodeButtonCommand => new RelayCommand(delegate (object _)
        {
            Model?.SendSmsCode();
        },
            (object _) => NumberSecondsBeforeSending == 0 &&
            new PhoneValidator().Validate(Phone).IsValid);

        /// <summary>
        /// Reuses an existing model if one is already set.
        /// </summary>
        public GuestRegistrationViewModel()
        {
            base.Model = (base.Model ?? new GuestRegistrationModel());
        }
    }
}
