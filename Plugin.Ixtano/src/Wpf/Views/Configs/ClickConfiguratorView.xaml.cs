/*
 * Code-behind for the Click configurator window; its static Generator builds the view, model and
 * view model and lets MvvmFactory.CreateWindow assemble the Window it returns.
 */
using System.Windows;

using Plugin.Ixtano.App.Wpf.Base;
using Plugin.Ixtano.App.Wpf.Models.Configs;
using Plugin.Ixtano.App.Wpf.ViewModels.Configs;
using Resto.Front.Api.UI;

namespace Plugin.Ixtano.App.Wpf.Views.Configs
{
    public partial class ClickConfiguratorView
    {
        public ClickConfiguratorView()
        {
            // Loads the content declared in the paired XAML markup.
            InitializeComponent();
        }

        public static Window Generator(IViewManager viewManager)
        {
            var view = new ClickConfiguratorView();
            // Only the model receives the view manager; the view model is built without arguments.
            var model = new ClickConfiguratorModel(viewManager);
            var viewModel = new ClickConfiguratorViewModel();

            return MvvmFactory.CreateWindow(model, viewModel, view);
        }
    }
}
