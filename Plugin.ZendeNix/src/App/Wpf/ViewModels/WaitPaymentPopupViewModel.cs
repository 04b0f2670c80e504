using System;
using System.Windows;
using Plugin.ZendeNix.App.Wpf.Base;
using Plugin.ZendeNix.App.Wpf.Models;

namespace Plugin.ZendeNix.App.Wpf.ViewModels
{
    public class WaitPaymentPopupViewModel : BaseViewModel
    {
        public new WaitPaymentPopupModel Model => base.Model as WaitPaymentPopupModel;

        public Visibility ManualPaymentButtonVisibility => Model?.ManualPaymentButtonVisibility ?? Visibility.Collapsed;

        public Visibility CheckPaymentPreloaderVisibility => Model?.CheckPaymentPreloaderVisibility ?? Visibility.Collapsed;

        public Visibility CancelPaymentPreloaderVisibility => Model?.CancelPaymentPreloaderVisibility ?? Visibility.Collapsed;

        public TimeSpan TimerTimeSpan => Model?.TimerTimeSpan ?? TimeSpan.Zero;

        public string PopupText => Model?.PopupText;

        public RelayCommand CheckPaymentCommand => new RelayCommand(() => Model.OnCheckPayment());

        public RelayCommand CancelPaymentCommand => new RelayCommand(() => Model.OnPaymentCancel());

        public RelayCommand OfflinePaymentCommand => new RelayCommand(() => Model.OnOfflinePaymentCompleted());
    }
}
