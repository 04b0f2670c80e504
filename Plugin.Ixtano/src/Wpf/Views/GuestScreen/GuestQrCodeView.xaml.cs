/*
 * Builds the guest QR window. Generator creates the view and a new model, places the window over
 * the working area of a non-primary screen if one is found, and joins the model, view model and
 * view through MvvmFactory.CreateWindow.
 */
using System.Windows;
using Awesome.Iiko.ViewSession.Helpers;
using Plugin.Ixtano.App.Wpf.Base;
using Plugin.Ixtano.App.Wpf.Models.GuestScreen;
using Plugin.Ixtano.App.Wpf.ViewModels.GuestScreen;

namespace Plugin.Ixtano.App.Wpf.Views.GuestScreen
{
    public partial class GuestQrCodeView
    {
        public GuestQrCodeModel Model { get; private set; }

        public GuestQrCodeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Окно для гостя на неосновном экране, развёрнутое на весь экран.
        /// </summary>
        public static Window Generator()
        {
            var view = new GuestQrCodeView();
            var model = new GuestQrCodeModel();
            // The private setter means only Generator attaches the model that the view exposes.
            view.Model = model;

            var screen = ScreenHelper.GetScreen(item => !item.Primary);
            if (screen != null)
            {
                view.Left = screen.WorkingArea.Left;
                view.Top = screen.WorkingArea.Top;
                view.Width = screen.WorkingArea.Width;
                view.Height = screen.WorkingArea.Height;
                // Maximizing on Loaded, after the window is positioned on the second screen, makes
                // it fill that screen. Without a second screen the window keeps its default
                // placement.
                view.Loaded += (sender, args) => view.WindowState = WindowState.Maximized;
            }

            return MvvmFactory.CreateWindow(model, new GuestQrCodeViewModel(), view);
        }
    }
}
