/*
 * Binds a guest profile form (birth date, gender, names) to a GuestProfileModel, which the
 * constructor creates when none is present. Getters tolerate a missing model, setters write
 * through it, and each command asks the model to open a keyboard, pick a gender, close the pop-up
 * or save.
 */
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models;
using Clients.SailPlay.Enums;

namespace Plugin.SailPlay.App.Wpf.ViewModels
{
    internal class GuestProfileViewModel : BaseViewModel
    {
        public new GuestProfileModel Model 
            => base.Model as GuestProfileModel;
        public string BirthDate
        {
            get => Model?.BirthDate;
            set => Model.BirthDate = value;
        }

        /// <summary>
        /// Reads as Male when there is no model, which also keeps MaleSelectCommand disabled in
        /// that case.
        /// </summary>
        public Gender Gender
        {
            get => Model?.Gender ?? Gender.Male;
            set => Model.Gender = value;
        }

        public string FirstName
        {
            get => Model?.FirstName;
            set => Model.FirstName = value;
        }

        public string LastName
        {
            get => Model?.LastName;
            set => Model.LastName = value;
        }

        public string MiddleName
        {
            get => Model?.MiddleName;
            set => Model.MiddleName = value;
        }

        public RelayCommand BirthDateKeyboardCommand => new RelayCommand(delegate (object _)
        {
            Model?.ShowBirthDateKeyboard();
        });

        public RelayCommand FirstNameKeyboardCommand => new RelayCommand(delegate (object _)
        {
            Model?.ShowFirstNameKeyboard();
        });

        public RelayCommand LastNameKeyboardCommand => new RelayCommand(delegate (object _)
        {
            Model?.ShowLastNameKeyboard();
        });

        /// <summary>
        /// Enabled only while Male is not the current gender, so the gender already chosen cannot
        /// be selected again; the female command mirrors this.
        /// </summary>
        public RelayCommand MaleSelectCommand => new RelayCommand(delegate (object _)
        {
            Model?.MaleSelect();
        }, (object _) => Gender != Gender.Male);

        public RelayCommand FemaleSelectCommand => new RelayCommand(delegate (object _)
        {
            Model?.FemaleSelect();
        }, (object _) => Gender != Gender.Female);

        public RelayCommand CloseCommand => new RelayCommand(delegate (object _)
        {
            Model?.ClosePopUp();
        });

        public RelayCommand SaveCommand => new RelayCommand(delegate (object _)
        {
            Model?.Save();
        });

        /// <summary>
        /// Keeps any model already assigned and only falls back to a new GuestProfileModel, so the
        /// null-conditional calls here normally reach a model.
        /// </summary>
        public GuestProfileViewModel()
        {
            base.Model = (base.Model ?? new GuestProfileModel());
        }
    }
}
