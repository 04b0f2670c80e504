using System.Windows.Media;
using Plugin.ZendeNix.App.Wpf.Base;
using Plugin.ZendeNix.App.Wpf.Enums;
using Plugin.ZendeNix.App.Wpf.Models;

namespace Plugin.ZendeNix.App.Wpf.ViewModels
{
    public class GuestPaymentPopupViewModel : BaseViewModel
    {
        /// <summary>
        /// This is null when the base model is of another type. The properties below then fall back
        /// to null text, a zero price and the Waiting state.
        /// </summary>
        public new GuestPaymentPopupModel Model => base.Model as GuestPaymentPopupModel;

        public string CompanyName => Model?.CompanyName;

        public string OrderText => Model?.OrderText;

        public decimal Price => Model?.Price ?? 0M;

        public ImageSource QrCodeSource => Model?.QrCodeSource;

        public GuestPaymentState State => Model?.State ?? GuestPaymentState.Waiting;

        public string StateText => Model?.StateText;
    }
}
