/*
 * Creates the guest registration window for an order that may be absent. Generator builds the
 * view, a model carrying the order id, view manager, error callback and operation service, and a
 * view model, and MvvmFactory combines them into the window it returns.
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
    /// Логика взаимодействия для GuestRegistrationView.xaml
    /// </summary>
    public partial class GuestRegistrationView : Window
    {
        public GuestRegistrationView()
        {
            InitializeComponent();

            CultureHelper.SetLanguageDictionary(this);
        }

        public static Window Generator(Guid? orderId, IViewManager viewManager, Action<Exception> onError,
            IOperationService operationService)
        {
            Window view = new GuestRegistrationView();
            // A null operationService falls back to PluginContext.Operations, so callers may omit
            // it. A null orderId is passed on unchanged.
            var model = new GuestRegistrationModel(orderId, viewManager, onError, operationService ?? PluginContext.Operations);
            var viewModel = new GuestRegistrationViewModel();
            return MvvmFactory.CreateWindow(model, viewModel, view);
        }
    }
}
