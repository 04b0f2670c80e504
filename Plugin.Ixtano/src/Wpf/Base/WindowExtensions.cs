using System.Windows;

namespace Plugin.Ixtano.App.Wpf.Base
{
	/// <summary>
	/// Binding helpers used as view.ViewModelInit(model, viewModel) on windows.
	/// </summary>
	public static class WindowExtensions
	{
		/// <summary>
		/// Создаёт окно и присоединяет к нему модель
		/// </summary>
		/// <typeparam name="TWindow">Окно</typeparam>
		/// <param name="view">Окно</param>
		/// <param name="model">Объект модели представления</param>
		public static Window ViewModelInit<TWindow>(this TWindow view, BaseModel model, BaseViewModel viewModel)
			   where TWindow : Window
		{
			return MvvmFactory.CreateWindow<TWindow>(model, viewModel, view);
		}
	}
}
