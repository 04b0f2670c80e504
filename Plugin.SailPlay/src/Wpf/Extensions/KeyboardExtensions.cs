using System.Windows;
using Plugin.SailPlay.App.Helpers;
using Resto.Front.Api.UI;

namespace Plugin.SailPlay.App.Wpf.Extensions
{
    public static class KeyboardExtensions
    {
        /// <summary>
        /// Клавиатура терминала поверх окна: the same as <see cref="KeyboardHelper.ShowKeyboard"/>.
        /// </summary>
        public static string ShowKeyboard(this IViewManager viewManager, Window window, string title, string initialText, int maxLength = 1000)
        {
            return KeyboardHelper.ShowKeyboard(viewManager, window, title, initialText, maxLength);
        }
    }
}
