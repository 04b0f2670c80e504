/*
 * Drives a guest-facing panel that shows a title, a description and a QR image over a colored
 * background. Each Set*State call sets all four bound properties. The normal, success and fail
 * states differ only in color. Each one regenerates the QR image from the given value, with white
 * modules on that same color.
 */
using Plugin.Ixtano.App.Wpf.Base;
using QRCoder;
using System.Windows.Media;

namespace Plugin.Ixtano.App.Wpf.Models.GuestScreen
{
    public class GuestQrCodeModel : BaseModel
    {
        #region Fields

        private DrawingImage _qrCodeSource;
        private SolidColorBrush _backGroundColorBrush;
        private string _title;
        private string _description;

        #endregion Fields

        #region Properties

        public string Title
        {
            get { return _title; }

            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged();
                }
            }
        }

        public string Description
        {
            get { return _description; }

            set
            {
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged();
                }
            }
        }

        public DrawingImage QrCodeSource
        {
            get { return _qrCodeSource; }

            set
            {
                if (_qrCodeSource != value)
                {
                    _qrCodeSource = value;
                    OnPropertyChanged();
                }
            }
        }

        public SolidColorBrush BackGroundColorBrush
        {
            get { return _backGroundColorBrush; }

            set
            {
                if (_backGroundColorBrush != value)
                {
                    _backGroundColorBrush = value;
                    OnPropertyChanged();
                }
            }
        }

        #endregion Properties

        #region Constructors

        public GuestQrCodeModel() { }

        #endregion Constructors

        #region Sources

        /// <summary>
        /// Builds a vector image with QRCoder at the lowest error-correction level, L, with ten
        /// units per module and the quiet zone drawn. The first color is used for the dark modules
        /// and the second for the light ones.
        /// </summary>
        private DrawingImage CreateQrCode(string plainText, string qrColorHex, string backgroundColorHex)
        {
            var qrGenerator = new QRCodeGenerator();

            var qrCodeData = qrGenerator.CreateQrCode(plainText, QRCodeGenerator.ECCLevel.L);

            var qrCode = new XamlQRCode(qrCodeData);

            return qrCode.GetGraphic(10, qrColorHex, backgroundColorHex, drawQuietZones: true);
        }

        private void SetBackGroundColor(Color color)
        {
            BackGroundColorBrush = new SolidColorBrush(color);
        }

        /// <summary>
        /// Black state: the QR background "#FF000000" is the same black as Color.FromArgb(255, 0,
        /// 0, 0), so the code blends into the panel.
        /// </summary>
        public void SetNormalState(string title, string description, string qrValue)
        {
            Title = title;
            Description = description;

            SetBackGroundColor(Color.FromArgb(255, 0, 0, 0));

            QrCodeSource = CreateQrCode(qrValue, "#FFFFFFFF", "#FF000000");
        }

        /// <summary>
        /// Green state: Color.FromArgb(255, 0, 176, 118) is hex 00 B0 76, which is the QR
        /// background "#FF00B076".
        /// </summary>
        public void SetSuccessState(string title, string description, string qrValue)
        {
            Title = title;
            Description = description;

            SetBackGroundColor(Color.FromArgb(255, 0, 176, 118));

            QrCodeSource = CreateQrCode(qrValue, "#FFFFFFFF", "#FF00B076");
        }

        /// <summary>
        /// Red state: 213, 69, 69 is hex D5 45 45, matching the QR background "#FFD54545".
        /// </summary>
        public void SetFailState(string title, string description, string qrValue)
        {
            Title = title;
            Description = description;

            SetBackGroundColor(Color.FromArgb(255, 213, 69, 69));

            QrCodeSource = CreateQrCode(qrValue, "#FFFFFFFF", "#FFD54545");
        }

        #endregion Sources
    }
}
