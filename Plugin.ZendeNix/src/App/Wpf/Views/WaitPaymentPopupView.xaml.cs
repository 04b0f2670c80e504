using System;
using System.Windows;
using Plugin.ZendeNix.App.Wpf.Base;
using Plugin.ZendeNix.App.Wpf.Models;
using Plugin.ZendeNix.App.Wpf.ViewModels;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.UI;

namespace Plugin.ZendeNix.App.Wpf.Views
{
    /// <summary>
    /// Окно ожидания оплаты по QR-коду
    /// </summary>
    public partial class WaitPaymentPopupView
    {
        public WaitPaymentPopupView()
        {
            InitializeComponent();
        }

        public static Window Generator(IOrder order, decimal sum, IPointOfSale pointOfSale, IOperationService operationService, IViewManager viewManager,
            Action onCancel, Action<decimal, string> onOnline, Action<decimal, string> onOffline)
        {
            var view = new WaitPaymentPopupView();
            var model = new WaitPaymentPopupModel(order, sum, pointOfSale, operationService, viewManager, onCancel, onOnline, onOffline);
            var viewModel = new WaitPaymentPopupViewModel();

            return MvvmFactory.CreateWindow(model, viewModel, view);
        }
    }
}
