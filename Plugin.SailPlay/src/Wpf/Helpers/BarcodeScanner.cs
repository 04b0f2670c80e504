using System;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace Plugin.SailPlay.App.Wpf.Helpers
{
    /// <summary>
    /// Ловит ввод сканера штрих-кодов в окне: a scanner types the characters quickly and ends with
    /// Enter; the collected text is handed to the callback.
    /// </summary>
    public class BarcodeScanner
    {
        // Pause between characters after which the input counts as typed by hand
        private static readonly TimeSpan MaxKeyInterval = TimeSpan.FromMilliseconds(100);

        private readonly Action<string> _onScanned;
        private readonly StringBuilder _buffer = new StringBuilder();
        private DateTime _lastInput = DateTime.MinValue;

        public BarcodeScanner(Window window, Action<string> onScanned)
        {
            _onScanned = onScanned;
            window.PreviewTextInput += OnTextInput;
            window.PreviewKeyDown += OnKeyDown;
        }

        private void OnTextInput(object sender, TextCompositionEventArgs e)
        {
            var now = DateTime.Now;
            if (now - _lastInput > MaxKeyInterval)
                _buffer.Clear();

            _lastInput = now;
            _buffer.Append(e.Text);
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter && e.Key != Key.Return)
                return;

            var barcode = DateTime.Now - _lastInput > MaxKeyInterval ? string.Empty : _buffer.ToString();
            _buffer.Clear();

            if (!string.IsNullOrWhiteSpace(barcode))
            {
                e.Handled = true;
                _onScanned(barcode);
            }
        }
    }
}
