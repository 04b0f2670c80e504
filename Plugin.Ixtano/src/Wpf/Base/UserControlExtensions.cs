using System.Windows;
using System.Windows.Controls;

namespace Plugin.Ixtano.App.Wpf.Base
{
	/// <summary>
	/// Binding helpers used as view.ViewModelInit(model, viewModel) on user controls.
	/// </summary>
	public static class UserControlExtensions
	{
		/// <summary>
		/// Создаёт представление и присоединяет к нему модель
		/// </summary>
		/// <typeparam name="TControl">Представление</typeparam>
		/// <param name="view">Представление</param>
		/// <param name="model">Объект модели представления</param>
		public static UserControl ViewModelInit<TControl>(this TControl view, BaseModel model, BaseViewModel viewModel)
			   where TControl : UserControl
		{
			return MvvmFactory.CreateControl<TControl>(model, viewModel, view);
		}
	}
}
