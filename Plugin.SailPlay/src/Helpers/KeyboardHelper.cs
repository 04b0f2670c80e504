/*
 * ShowKeyboard shows the terminal's on-screen keyboard for a WPF window. It minimizes the window,
 * returns the entered text, and falls back to initialText on a missing view manager, a null result
 * or an exception. In every case it maximizes the window again: once at once and once more after
 * 0.1 s on a background task.
 */
namespace Plugin.SailPlay.App.Helpers
{
    using Resto.Front.Api.UI;
    using Serilog;
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;

    /// <summary>
    /// Используется для корректной работы клавиатуры в <see cref="System.Windows.Window"/>
    /// </summary>
    internal static class KeyboardHelper
    {
        public static string ShowKeyboard(IViewManager viewManager, Window window, string title, string initialText, int maxLength = 1000)
        {
            try
            {
                // This early return still runs the finally block, so the window is maximized even
                // though it was never minimized.
                if (viewManager == null)
                {
                    return initialText;
                }

                window.Dispatcher.Invoke(() => window.WindowState = WindowState.Minimized);
                // A null result from the keyboard is replaced by the initial text.
                return viewManager.ShowKeyboard(title, initialText, false, maxLength, false, false) ?? initialText;
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
                return initialText;
            }
            finally
            {
                window.Dispatcher.Invoke(() => window.WindowState = WindowState.Maximized);
                // The second maximize is queued from a thread-pool task through the window's
                // dispatcher, 100 ms after the first.
                Task.Run(() =>
                {
                    Thread.Sleep(TimeSpan.FromSeconds(0.1));
                    window.Dispatcher.Invoke(() => window.WindowState = WindowState.Maximized);
                });
            }
        }
    }
}
