using System.Windows;
using System.Windows.Controls;

namespace Plugin.SailPlay.App.Wpf.Base
{
	public static class MvvmFactory
	{
		/// <summary>
		/// Привязывает модель к представлению
		/// </summary>
		/// <param name="model">Объект модели представления</param>
		/// <param name="view">Объект представления</param>
		public static TControl CreateControl<TControl>(BaseModel model, BaseViewModel viewModel, TControl view)
			   where TControl : UserControl
		{
			// The model is attached and the DataContext is set before Run, so work started in Run
			// can already notify the view.
			viewModel.SetModel(model);
			viewModel.UserControl = view;
			view.DataContext = viewModel;
			model.Run();
			return view;
		}

		/// <summary>
		/// Привязывает модель к окну
		/// </summary>
		/// <param name="model">Объект модели представления</param>
		/// <param name="view">Объект представления</param>
		public static Window CreateWindow<TWindow>(BaseModel model, BaseViewModel viewModel, TWindow view)
			 where TWindow : Window
		{
			viewModel.SetModel(model);
			// Setting Window lets models such as the configurator reach controls of their own
			// window.
			viewModel.Window = view;
			view.DataContext = viewModel;
			model.Run();
			return view;
		}
	}
}
