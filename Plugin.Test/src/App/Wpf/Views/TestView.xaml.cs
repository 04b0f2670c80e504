/*
 * Code-behind for the test window. Its view model comes from the DI resolver. One handler closes
 * the current view session and the other opens a new TestView in it.
 */
using System.Windows;
using Plugin.Extension.MarkupExtensions;
using Plugin.Test.App.Extensions;
using Plugin.Test.App.Wpf.ViewModels;

namespace Plugin.Test.App.Wpf.Views
{
    public partial class TestView
    {
        public TestView()
        {
            InitializeComponent();
            // The view model is resolved after InitializeComponent, so XAML bindings pick it up as
            // the data context.
            DataContext = DISource.Resolver(typeof(TestViewModel));
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            PluginContext.ViewSession.Close();
        }

        private void NextView(object sender, RoutedEventArgs e)
        {
            // Opens another TestView, built through DISource with its own view model.
            PluginContext.ViewSession.ShowView<TestView>();
        }
    }
}
