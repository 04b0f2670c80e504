using System;
using System.Windows;
using Awesome.Iiko.ViewSession.Helpers;
using Plugin.ZendeNix.App.Helpers;
using Plugin.ZendeNix.App.Wpf.Base;
using Plugin.ZendeNix.App.Wpf.Models;
using Plugin.ZendeNix.App.Wpf.ViewModels;

namespace Plugin.ZendeNix.App.Wpf.Views
{
    /// <summary>
    /// QR-код оплаты на экране гостя
    /// </summary>
    public partial class GuestPaymentPopupView
    {
        public new GuestPaymentPopupViewModel DataContext => base.DataContext as GuestPaymentPopupViewModel;

        public GuestPaymentPopupView()
        {
            InitializeComponent();
        }

        public static Window Generator(string companyName, int orderNumber, DateTime openTime, decimal price, string qrLink)
        {
            var view = new GuestPaymentPopupView();
            var model = new GuestPaymentPopupModel(companyName, orderNumber, openTime, price, qrLink);
            var viewModel = new GuestPaymentPopupViewModel();

            // Covers the left half of the guest screen.
            WindowHelper.LeftWindow(view, ScreenHelper.GetScreen(item => !item.Primary));

            return MvvmFactory.CreateWindow(model, viewModel, view);
        }
    }
}
