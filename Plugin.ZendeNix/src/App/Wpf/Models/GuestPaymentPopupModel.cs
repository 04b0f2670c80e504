using System;
using System.Windows.Media;
using Plugin.ZendeNix.App.Wpf.Base;
using Plugin.ZendeNix.App.Wpf.Enums;
using QRCoder;

namespace Plugin.ZendeNix.App.Wpf.Models
{
    /// <summary>
    /// Guest screen of a QR payment: the QR code to scan while waiting, then thanks or the cancel
    /// notice.
    /// </summary>
    public class GuestPaymentPopupModel : BaseModel
    {
        private GuestPaymentState _state = GuestPaymentState.Waiting;

        public string CompanyName { get; }

        public string OrderText { get; }

        public decimal Price { get; }

        public ImageSource QrCodeSource { get; }

        public GuestPaymentState State
        {
            get => _state;
            private set
            {
                Set(ref _state, value);
                // StateText has no field of its own, so its change is raised by hand. It is raised
                // even when Set returned early on an unchanged State.
                OnPropertyChanged(nameof(StateText));
            }
        }

        public string StateText
        {
            get
            {
                switch (State)
                {
                    case GuestPaymentState.Gratitude:
                        return "Спасибо! Оплата прошла успешно";
                    case GuestPaymentState.Cancel:
                        return "Оплата отменена";
                    default:
                        return "Отсканируйте QR-код для оплаты";
                }
            }
        }

        public GuestPaymentPopupModel(string companyName, int orderNumber, DateTime openTime, decimal price, string qrLink)
        {
            CompanyName = companyName;
            // For example, order 42 gives "Заказ №42 от " followed by the open time as
            // day.month.year hours:minutes on a 24-hour clock.
            OrderText = $"Заказ №{orderNumber} от {openTime:dd.MM.yyyy HH:mm}";
            Price = price;
            // Built once, here in the constructor. It uses the lowest error-correction level, L,
            // and 10 pixels per module.
            QrCodeSource = new XamlQRCode(new QRCodeGenerator().CreateQrCode(qrLink, QRCodeGenerator.ECCLevel.L)).GetGraphic(10);
        }

        public void ShowGratitude()
        {
            State = GuestPaymentState.Gratitude;
        }

        public void ShowCancel()
        {
            State = GuestPaymentState.Cancel;
        }
    }
}
