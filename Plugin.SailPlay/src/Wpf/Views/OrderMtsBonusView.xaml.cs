/*
 * Creates the MtsBonus window for an order and feeds barcode scans into it. Generator builds the
 * view, a model for the order and a view model, hooks a BarcodeScanner on the view to the model,
 * and MvvmFactory joins them into the returned window.
 */
using System;
using System.Windows;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Helpers;
using Plugin.SailPlay.App.Wpf.Models;
using Plugin.SailPlay.App.Wpf.ViewModels;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.SailPlay.App.Wpf.Views
{
    /// <summary>
    /// Логика взаимодействия для OrderMtsBonusView.xaml
    /// </summary>
    public partial class OrderMtsBonusView : Window
    {
        /// <summary>
        /// Only Generator assigns this. It stays null for a view created through the constructor
        /// alone.
        /// </summary>
        public BarcodeScanner BarcodeScanner { get; private set; }

        public OrderMtsBonusView()
        {
            InitializeComponent();
            
            CultureHelper.SetLanguageDictionary(this);
        }

        public static Window Generator(Guid orderId, IViewManager viewManager, Action<Exception> onError,
            IOperationService operationService)
        {
            var view = new OrderMtsBonusView();
            var model =
                new OrderMtsBonusModel(orderId, viewManager, onError, operationService ?? PluginContext.Operations);
            var viewModel = new OrderMtsBonusViewModel();
            // The model's OnBarcodeScanned is bound as the callback, so every scan the scanner
            // reports goes to this model instance; this is wired before CreateWindow.
            view.BarcodeScanner = new BarcodeScanner(view, model.OnBarcodeScanned);
            return MvvmFactory.CreateWindow(model, viewModel, view);
        }
    }
}
