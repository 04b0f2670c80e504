using System;
using System.Windows;
using System.Windows.Data;

namespace Plugin.Ixtano.App.Wpf.Converters
{
	/// <title>Конвертер типов данных для свойств объекта bool</title>
	/// <description>Конвертер типов данных, предназначенный для преобразования свойств типа bool</description>
	public class BoolToVisibilityConverter : IValueConverter
	{
		/// <summary>
		/// Инвертирует связанный параметр
		/// </summary>
		public bool Not { get; set; }

		/// <summary>
		/// Преобразует значение типа System.Boolean в значение типа System.Windows.Visibility в соответствии с параметром.
		/// </summary>
		/// <param name="value">Исходное значение.</param>
		/// <param name="targetType">Тип целевого свойства привязки.</param>
		/// <param name="parameter">Параметр.</param>
		/// <param name="culture">Используемый языковой стандарт.</param>
		/// <returns>Конвертированное значение.</returns>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is bool)
			{
				var isTrue = (bool)value;
				// XOR with Not inverts the mapping. For example, true with Not=false gives
				// Visible, and true with Not=true gives Collapsed. Collapsed is used rather than
				// Hidden, so the element also frees its layout space.
				return isTrue ^ Not ? Visibility.Visible : Visibility.Collapsed;
			}

			// Non-bool input leaves the target property unset instead of throwing.
			return DependencyProperty.UnsetValue;
		}
		/// <summary>
		/// Обратное преобразование значения типа System.Windows.Visibility в значение типа bool в соответствии с параметром.
		/// </summary>
		/// <param name="value">Значение, полученное в результате обратного преобразования.</param>
		/// <param name="targetType">Тип целевого свойства привязки.</param>
		/// <param name="parameter">Параметр.</param>
		/// <param name="culture">Используемый языковой стандарт.</param>
		/// <returns>Конвертированное значение.</returns>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is Visibility)
			{
				var visibility = (Visibility)value;
				// Mirrors Convert with the same XOR: Visible gives !Not, while Hidden and
				// Collapsed both give Not.
				return visibility == Visibility.Visible ^ Not;
			}

			return DependencyProperty.UnsetValue;
		}
	}
}
