/*
 * Guest profile window: Generator builds the view, its model and view model and binds them through
 * MvvmFactory; unlike the other windows, no barcode scanner is attached.
 */
using System;
using System.Windows;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models;
using Plugin.SailPlay.App.Wpf.ViewModels;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.SailPlay.App.Wpf.Views
{
    /// <summary>
    /// Логика взаимодействия для GuestProfileView.xaml
    /// </summary>
    public partial class GuestProfileView : Window
    {
        public GuestProfileView()
        {
            InitializeComponent();

            CultureHelper.SetLanguageDictionary(this);
        }

        public static Window Generator(string phone, Guid? orderId, IViewManager viewManager, Action<Exception> onError,
            IOperationService operationService)
        {
            var view = new GuestProfileView();
            // The phone is passed as given and the order id may be null; a null operation service
            // falls back to PluginContext.Operations.
            var model = new GuestProfileModel(phone, orderId, viewManager, onError, operationService ?? PluginContext.Operations);
            var viewModel = new GuestProfileViewModel();
            return MvvmFactory.CreateWindow(model, viewModel, view);
        }
    }
}
