/*
 * Binds a view to a CheckingPointSaleDataModel's address and forwards apply and cancel to it; the
 * constructor creates no model, so base.Model must already hold that type before the setter or
 * either command runs.
 */
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models.Config;

namespace Plugin.SailPlay.App.Wpf.ViewModels.Config
{
    public class CheckingPointSaleDataViewModel : BaseViewModel
    {
        public new CheckingPointSaleDataModel Model =>
            base.Model as CheckingPointSaleDataModel;
        public string Address
        {
            get => Model?.Address;
            set => Model.Address = value;
        }

        public RelayCommand ApplyCommand => new RelayCommand(_ => Model.Apply());
        public RelayCommand CancelCommand => new RelayCommand(_ => Model.Cancel());

        public CheckingPointSaleDataViewModel()
        {
        }
    }
}
