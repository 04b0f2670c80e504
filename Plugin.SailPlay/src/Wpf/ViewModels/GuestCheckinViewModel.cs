/*
 * Connects the guest check-in pop-up to a GuestCheckinModel. The phone and card number fields,
 * their enabled flags and the hint texts come from the model, and the commands forward to the
 * model's keyboard, clearing and navigation methods. Getters handle a missing model by returning
 * null, false or a fallback text, while setters write straight to the model. The constructor
 * creates a model when none is set, so a new view model always has one to bind to.
 */
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Validators;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models;

namespace Plugin.SailPlay.App.Wpf.ViewModels
{
    class GuestCheckinViewModel : BaseViewModel
    {
        #region Models

        public GuestCheckinModel Model => base.Model as GuestCheckinModel;

        #endregion

        #region Parameters

        /// <summary>
        /// A setter throws if Model is null, which can happen when base.Model holds a different
        /// model type.
        /// </summary>
        public string Phone
        {
            get => Model?.Phone;
            set => Model.Phone = value;
        }

        public string CardNumber
        {
            get => Model?.CardNumber;
            set => Model.CardNumber = value;
        }

        public bool IsPhoneEnabled
        {
            get => Model?.IsPhoneEnabled ?? false;
            set => Model.IsPhoneEnabled = value;
        }

        public bool IsCardNumberEnabled
        {
            get => Model?.IsCardNumberEnabled ?? false;
            set => Model.IsCardNumberEnabled = value;
        }

        /// <summary>
        /// Without a ViewManager, only a scan-card prompt is shown and SecondHintText is empty.
        /// With one, both description strings appear.
        /// </summary>
        public string FirstHintText
        {
            get
            {
                if (Model?.ViewManager == null)
                {
                    return CultureHelper.GetCultureString("string_to_check_in_scan_guest_card");
                }

                return CultureHelper.GetCultureString("string_guest_check_in_description");
            }
        }

        public string SecondHintText
        {
            get
            {
                if (Model?.ViewManager == null)
                {
                    return string.Empty;
                }

                return CultureHelper.GetCultureString("string_guest_check_in_description_second");
            }
        }

        #endregion

        #region Commands

        public RelayCommand ShowPhoneKeyboardCommand => new RelayCommand(_ =>
        {
            Model?.ShowPhoneKeyboard();
        }, null);

        public RelayCommand ShowCardNumberKeyboardCommand => new RelayCommand(_ =>
        {
            Model?.ShowCardNumberKeyboard();
        }, null);

        public RelayCommand ClosePopUpCommand => new RelayCommand(_ =>
        {
            Model?.ClosePopUp();
        }, null);

        public RelayCommand ClearingInputCommand => new RelayCommand(_ =>
        {
            Model?.ClearingInputs();
        }, null);

        public RelayCommand GoToBackPopUpCommand => new RelayCommand(_ =>
        {
            Model?.GoToBackPopUp();
        }, null);

        /// <summary>
        /// Enabled when the phone passes PhoneValidator or any non-blank card number is entered.
        /// The card number itself is not validated here.
        /// </summary>
        public RelayCommand GoToUserInfoCommand => new RelayCommand(_ =>
        {
            Model?.GoToUserInfo();
        }, _ => new PhoneValidator().Validate(Phone).IsValid || !string.IsNullOrWhiteSpace(CardNumber));

        #endregion

        #region Constructors

        public GuestCheckinViewModel()
        {
            // Keeps a model that is already assigned to base.Model and creates one only when it is
            // null.
            base.Model = base.Model ?? new GuestCheckinModel();
        }

        #endregion
    }
}
