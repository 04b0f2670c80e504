/*
 * Gives the MTS bonus pop-up two commands, one returning through the model's GoToBackPopUp and one
 * proceeding to the order, with the constructor creating an OrderMtsBonusModel when none is
 * already set.
 */
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models;

namespace Plugin.SailPlay.App.Wpf.ViewModels
{
    public class OrderMtsBonusViewModel : BaseViewModel
    {
        public new OrderMtsBonusModel Model => base.Model as OrderMtsBonusModel;

        public RelayCommand BackCommand => new RelayCommand(delegate (object obj)
        {
            Model?.GoToBackPopUp();
        });
        public RelayCommand ToOrderCommand => new RelayCommand(delegate (object obj)
        {
            Model?.ToOrder();
        });

        public OrderMtsBonusViewModel()
        {
            base.Model = (base.Model ?? new OrderMtsBonusModel());
        }
    }
}
