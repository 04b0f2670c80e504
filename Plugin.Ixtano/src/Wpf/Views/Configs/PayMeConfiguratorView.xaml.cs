/*
 * Code-behind for the PayMe configurator window, whose static Generator returns the Window
 * produced by MvvmFactory.CreateWindow from a new view, model and view model.
 */
using System.Windows;

using Plugin.Ixtano.App.Wpf.Base;
using Plugin.Ixtano.App.Wpf.Models.Configs;
using Plugin.Ixtano.App.Wpf.ViewModels.Configs;
using Resto.Front.Api.UI;

namespace Plugin.Ixtano.App.Wpf.Views.Configs
{
    public partial class PayMeConfiguratorView
    {
        public PayMeConfiguratorView()
        {
            // Loads the content declared in the paired XAML markup.
            InitializeComponent();
        }

        public static Window Generator(IViewManager viewManager)
        {
            var view = new PayMeConfiguratorView();
            // The IViewManager is handed only to the model, never to the view or the view model.
            var model = new PayMeConfiguratorModel(viewManager);
            var viewModel = new PayMeConfiguratorViewModel();

            return MvvmFactory.CreateWindow(model, viewModel, view);
        }
    }
}
