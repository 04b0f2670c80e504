/*
 * Guest check-in window for an order: Generator creates the view, its model and view model, sends
 * barcode scans to the model and binds them through MvvmFactory, which then starts the model.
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
    /// Логика взаимодействия для GuestCheckinView.xaml
    /// </summary>
    public partial class GuestCheckinView : Window
    {
        public BarcodeScanner BarcodeScanner { get; private set; }

        public GuestCheckinView()
        {
            InitializeComponent();

            CultureHelper.SetLanguageDictionary(this);
        }

        public static Window Generator(Guid orderId, IViewManager viewManager, Action<Exception> onException,
            IOperationService operationService)
        {
            var view = new GuestCheckinView();
            // When no operation service is passed, PluginContext.Operations is used.
            var model = new GuestCheckinModel(orderId, viewManager, onException, operationService ?? PluginContext.Operations);
            var viewModel = new GuestCheckinViewModel();
            // Scans made while the window is open go to the model.
            view.BarcodeScanner = new BarcodeScanner(view, model.OnBarcodeScanned);
            // CreateWindow links model and view model, sets the DataContext and calls the model's
            // Run.
            return MvvmFactory.CreateWindow(model, viewModel, view);
        }
    }
}
