using System.Windows;

namespace Plugin.ZendeNix.App.Wpf.Base
{
    public static class MvvmFactory
    {
        /// <summary>
        /// Привязывает модель к окну
        /// </summary>
        public static Window CreateWindow<TWindow>(BaseModel model, BaseViewModel viewModel, TWindow view)
            where TWindow : Window
        {
            viewModel.SetModel(model);
            viewModel.Window = view;
            view.DataContext = viewModel;
            // Run goes last, so anything it loads notifies a view model that is already the view's
            // DataContext.
            model.Run();
            return view;
        }
    }
}
