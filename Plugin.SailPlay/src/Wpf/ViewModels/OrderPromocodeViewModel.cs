/*
 * Binds a promocode pop-up to an OrderPromocodeModel, which the constructor creates if absent. The
 * code text, its activation flag and its status are read from the model, and the commands open a
 * keyboard, activate, remove or clear the code, go back, or move on to the order.
 */
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models;

namespace Plugin.SailPlay.App.Wpf.ViewModels
{
    internal class OrderPromocodeViewModel : BaseViewModel
    {
        public new OrderPromocodeModel Model =>
            base.Model as OrderPromocodeModel;

        public string Promocode
        {
            get => Model?.Promocode;
            set => Model.Promocode = value;
        }

        public bool IsPromocodeActivated
        {
            get => Model?.IsPromocodeActivated ?? false;
            set => Model.IsPromocodeActivated = value;
        }

        /// <summary>
        /// Without a model the status reads as PromocodeHelper.PromocodeStatus.Default.
        /// </summary>
        public PromocodeHelper.PromocodeStatus PromocodeStatus
        {
            get => Model?.PromocodeStatus ?? PromocodeHelper.PromocodeStatus.Default;
            set => Model.PromocodeStatus = value;
        }

        /// <summary>
        /// Clearing is enabled only while some promocode text is entered.
        /// </summary>
        public RelayCommand ClearingInputCommand => new RelayCommand(delegate (object obj)
        {
            Model?.ClearingInput();
        }, (object obj) => !string.IsNullOrEmpty(Promocode));

        public RelayCommand PromocodeKeyboardCommand => new RelayCommand(delegate (object _)
        {
            Model?.ShowPromocodeKeyboard();
        });
        public RelayCommand PromocodeActivateCommand => new RelayCommand(delegate (object _)
        {
            Model?.PromocodeActivate();
        });
        public RelayCommand RemovePromocode => new RelayCommand(delegate (object _)
        {
            Model?.RemovePromocode();
        });
        public RelayCommand BackCommand => new RelayCommand(delegate (object obj)
        {
            Model?.GoToBackPopUp();
        });
        public RelayCommand ToOrderCommand => new RelayCommand(delegate (object obj)
        {
            Model?.ToOrder();
        });
        /// <summary>
        /// Calls the same ToOrder as ToOrderCommand but only once a promocode is activated, so the
        /// view can offer an unconditional exit and a gated continue.
        /// </summary>
        public RelayCommand ContinueCommand => new RelayCommand(delegate (object obj)
        {
            Model?.ToOrder();
        }, (object _) => IsPromocodeActivated);


        public OrderPromocodeViewModel()
        {
            base.Model = (base.Model ?? new OrderPromocodeModel());
        }
    }
}
