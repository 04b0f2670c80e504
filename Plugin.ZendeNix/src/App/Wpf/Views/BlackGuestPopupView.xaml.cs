using System.Windows;
using Awesome.Iiko.ViewSession.Helpers;
using Plugin.ZendeNix.App.Helpers;

namespace Plugin.ZendeNix.App.Wpf.Views
{
    /// <summary>
    /// Чёрный экран гостя на время оплаты
    /// </summary>
    public partial class BlackGuestPopupView
    {
        public BlackGuestPopupView()
        {
            InitializeComponent();
        }

        public static Window Generator()
        {
            var view = new BlackGuestPopupView();

            // Placed on the guest screen, then maximized over all of it.
            WindowHelper.LeftWindow(view, ScreenHelper.GetScreen(item => !item.Primary));
            view.WindowState = WindowState.Maximized;

            return view;
        }
    }
}
