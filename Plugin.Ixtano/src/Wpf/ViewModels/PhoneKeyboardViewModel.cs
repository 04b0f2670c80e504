/*
 * View model for the phone entry window. The text properties give null without a model. Each
 * command getter builds a new RelayCommand from the model's action and can-run methods.
 */
using Plugin.Ixtano.App.Wpf.Base;
using Plugin.Ixtano.App.Wpf.Models;

namespace Plugin.Ixtano.App.Wpf.ViewModels
{
    internal sealed class PhoneKeyboardViewModel : BaseViewModel
    {
        public new PhoneKeyboardModel Model => base.Model as PhoneKeyboardModel;

        public string Title => Model?.Title;

        public string Description => Model?.Description;

        public string Phone => Model?.Phone;

        /// <summary>
        /// Requires a PhoneKeyboardModel to be set, because Model is used here without a null
        /// check.
        /// </summary>
        public RelayCommand AddNumberCommand => new RelayCommand(Model.AddNumber, Model.CanAddNumber);

        public RelayCommand BackspaceCommand => new RelayCommand(Model.DoBackspace, Model.CanDoBackspace);

        public RelayCommand ClearCommand => new RelayCommand(Model.ClearNumber, Model.CanClear);

        public RelayCommand ApplyCommand => new RelayCommand(Model.Apply, Model.CanApply);

        public RelayCommand BackCommand => new RelayCommand(Model.GoToBack);
    }
}
