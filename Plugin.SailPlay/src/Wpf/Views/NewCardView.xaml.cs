/*
 * Creates the new card window. Generator builds the view, a model holding the optional order id,
 * view manager, error callback and operation service, and a view model, and MvvmFactory joins them
 * into the returned window.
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
    /// Логика взаимодействия для NewCardView.xaml
    /// </summary>
    public partial class NewCardView : Window
    {
        public NewCardView()
        {
            InitializeComponent();

            CultureHelper.SetLanguageDictionary(this);
        }

        public static Window Generator(Guid? orderId, IViewManager viewManager, Action<Exception> onError,
            IOperationService operationService)
        {
            Window view = new NewCardView();
            // When operationService is null, the model receives PluginContext.Operations instead.
            var model = new NewCardModel(orderId, viewManager, onError, operationService ?? PluginContext.Operations);
            var viewModel = new NewCardViewModel();
            return MvvmFactory.CreateWindow(model, viewModel, view);
        }
    }
}
