/*
 * Creates the promocode window for an order and feeds barcode scans into it. Generator builds the
 * view, a model for the order and a view model, connects a BarcodeScanner on the view to the
 * model, and MvvmFactory combines them into the returned window.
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
    /// Логика взаимодействия для OrderPromocodeView.xaml
    /// </summary>
    public partial class OrderPromocodeView : Window
    {
        /// <summary>
        /// This is assigned only inside Generator. Constructing the view directly leaves it null.
        /// </summary>
        public BarcodeScanner BarcodeScanner { get; private set; }

        public OrderPromocodeView()
        {
            InitializeComponent();

            CultureHelper.SetLanguageDictionary(this);
        }
        
        public static Window Generator(Guid orderId, IViewManager viewManager, Action<Exception> onError,
            IOperationService operationService)
        {
            var view = new OrderPromocodeView();
            // A null operationService falls back to PluginContext.Operations.
            var model = new OrderPromocodeModel(orderId, viewManager, onError, operationService ?? PluginContext.Operations);
            var viewModel = new OrderPromocodeViewModel();
            // The scanner gets the view and this model's OnBarcodeScanned before CreateWindow
            // runs, so scanned codes go to the model behind this window.
            view.BarcodeScanner = new BarcodeScanner(view, model.OnBarcodeScanned);
            return MvvmFactory.CreateWindow(model, viewModel, view);
        }
    }
}
