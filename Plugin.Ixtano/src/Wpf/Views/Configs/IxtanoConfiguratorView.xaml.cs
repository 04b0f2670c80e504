/*
 * Code-behind for the Ixtano configurator window, following the same pattern: Generator creates a
 * fresh view, model and view model on each call and returns MvvmFactory's combined Window.
 */
using System.Windows;

using Plugin.Ixtano.App.Wpf.Base;
using Plugin.Ixtano.App.Wpf.Models.Configs;
using Plugin.Ixtano.App.Wpf.ViewModels.Configs;
using Resto.Front.Api.UI;

namespace Plugin.Ixtano.App.Wpf.Views.Configs
{
    public partial class IxtanoConfiguratorView
    {
        public IxtanoConfiguratorView()
        {
            // Loads the content declared in the paired XAML markup.
            InitializeComponent();
        }

        public static Window Generator(IViewManager viewManager)
        {
            var view = new IxtanoConfiguratorView();
            // The IViewManager passed to Generator goes only to this model.
            var model = new IxtanoConfiguratorModel(viewManager);
            var viewModel = new IxtanoConfiguratorViewModel();

            return MvvmFactory.CreateWindow(model, viewModel, view);
        }
    }
}
