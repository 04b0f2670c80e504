/*
 * Has the same fields and command conditions as GuestRegistrationViewModel, but its registration
 * command goes through the NewCardModel's NewCardRegistration and CanNewCardRegistration. The
 * constructor keeps any model already set and otherwise creates a NewCardModel, so getters and the
 * null-conditional commands have a model to reach.
 */
using Plugin.SailPlay.App.Validators;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models;

namespace Plugin.SailPlay.App.Wpf.ViewModels
{
    internal class NewCardViewModel : BaseViewModel
    {
        public new NewCardModel Model =>
            base.Model as NewCardModel;

        /// <summary>
        /// Seconds left before another code may be sent; 0 without a model, and only 0 lets
        /// SendCodeButtonCommand run.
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

        /// <summary>
        /// Clearing is enabled only once a phone has been typed.
        /// </summary>
        public RelayCommand ClearingInputCommand => new RelayCommand(delegate (object _)
        {
            Model?.ClearingInput();
        }, (object _) => !string.IsNullOrEmpty(Phone));

        /// <summary>
        /// Back requires the model to hold an order id.
        /// </summary>
        public RelayCommand BackCommand => new RelayCommand(delegate (object _)
        {
            Model?.GoToBack();
        }, (object _) => Model?._orderId != null);

        /// <summary>
        /// Enabled when the countdown is 0 and the phone passes PhoneValidator; a phone that fails
        /// validation keeps it disabled even at 0 seconds.
        /// </summary>
        public RelayCommand SendCodeButtonCommand => new RelayCommand(delegate (object _)
        {
            Model?.SendSmsCode();
        },
            (object _) => NumberSecondsBeforeSending == 0 &&
            new PhoneValidator().Validate(Phone).IsValid);


        /// <summary>
        /// Stays disabled when there is no model, since the null check falls back to false.
        /// </summary>
        public RelayCommand RegButtonCommand => new RelayCommand(delegate (object _)
        {
            Model?.NewCardRegistration();
        }, (object _) => Model?.CanNewCardRegistration() ?? false);

        public NewCardViewModel()
        {
            base.Model = (base.Model ?? new NewCardModel());
        }
    }
}
