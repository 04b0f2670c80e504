using Plugin.Ixtano.App.Wpf.Enums;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Plugin.Ixtano.App.Wpf.Converters
{
	/// <title>Адаптер для свойств типа AccessStatus</title>
	/// <description>Адаптер для свойств типа AccessStatus, который возвращает определённый цвет</description>
	public class AccessStatusToColorBrushConverter : IValueConverter
	{
		/// <summary>
		/// Red for failure, green for success, yellow for an untested state.
		/// </summary>
		private readonly Color _red = Color.FromRgb(206, 57, 43);
		private readonly Color _green = Color.FromRgb(26, 128, 26);
		private readonly Color _yellow = Color.FromRgb(223, 227, 132);

		/// <summary>
		/// Преобразует значение типа AccessStatus в значение типа System.Windows.Media.SolidColorBrush в соответствии с параметром.
		/// </summary>
		/// <param name="value">Исходное значение.</param>
		/// <param name="targetType">Тип целевого свойства привязки.</param>
		/// <param name="parameter">Параметр.</param>
		/// <param name="culture">Используемый языковой стандарт.</param>
		/// <returns>Конвертированное значение.</returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null value shows red, the same as a failed check.
			if (value == null)
			{
				return new SolidColorBrush(_red);
			}

			// Anything other than an AccessStatus, or an undefined enum value, also falls through
			// to red below.
			if (value is AccessStatus)
			{
				var access = (AccessStatus)value;
				if (access == AccessStatus.Success)
				{
					return new SolidColorBrush(_green);
				}
				else if (access == AccessStatus.Fail)
				{
					return new SolidColorBrush(_red);
				}
				else if (access == AccessStatus.None)
				{
					return new SolidColorBrush(_yellow);
				}
			}

			return new SolidColorBrush(_red);
		}

		/// <summary>
		/// Обратное преобразование значения типа System.Windows.Media.SolidColorBrush в значение типа AccessStatus в соответствии с параметром.
		/// </summary>
		/// <param name="value">Значение, полученное в результате обратного преобразования.</param>
		/// <param name="targetType">Тип целевого свойства привязки.</param>
		/// <param name="parameter">Параметр.</param>
		/// <param name="culture">Используемый языковой стандарт.</param>
		/// <returns>Конвертированное значение.</returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// One-way converter: a brush cannot be turned back into a status, so UnsetValue tells
			// the binding there is no value.
			return DependencyProperty.UnsetValue;
		}
	}
}
