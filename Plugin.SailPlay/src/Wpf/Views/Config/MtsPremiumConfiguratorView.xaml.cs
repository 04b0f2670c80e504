/*
 * Creates the MtsPremium configurator window. Generator builds the view, a model holding the given
 * IViewManager and a view model, then lets MvvmFactory join them into the window it returns.
 */
using System.Windows;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models.Config;
using Plugin.SailPlay.App.Wpf.ViewModels.Config;
using Resto.Front.Api.UI;

namespace Plugin.SailPlay.App.Wpf.Views.Config
{
    /// <summary>
    /// Логика взаимодействия для MtsPremiumConfiguratorView.xaml
    /// </summary>
    public partial class MtsPremiumConfiguratorView : Window
    {
        public MtsPremiumConfiguratorView()
        {
            InitializeComponent();
            
            CultureHelper.SetLanguageDictionary(this);
        }
        
        public static Window Generator(IViewManager viewManager)
        {
            var view = new MtsPremiumConfiguratorView();
            // The view manager is the only argument Generator takes, and it reaches the window
            // only through this model; the view and view model are built without arguments.
            var model = new MtsPremiumConfiguratorModel(viewManager);
            var viewModel = new MtsPremiumConfiguratorViewModel();
            return MvvmFactory.CreateWindow(model, viewModel, view);
        }
    }
}
