/*
 * Exposes GuestQrCodeModel's text, QR image and background brush to the guest view. Each property
 * reads through to the model and gives null until a model of that type is set.
 */
using System.Windows.Media;
using Plugin.Ixtano.App.Wpf.Base;
using Plugin.Ixtano.App.Wpf.Models.GuestScreen;

namespace Plugin.Ixtano.App.Wpf.ViewModels.GuestScreen
{
    internal sealed class GuestQrCodeViewModel : BaseViewModel
    {
        public new GuestQrCodeModel Model => base.Model as GuestQrCodeModel;

        public string Title => Model?.Title;

        public string Description => Model?.Description;

        public DrawingImage QrCodeSource => Model?.QrCodeSource;

        public SolidColorBrush BackGroundColorBrush => Model?.BackGroundColorBrush;
    }
}
