using Plugin.Ixtano.App.Wpf.Models;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using static Plugin.Ixtano.App.Wpf.Models.WaitPayModel;

namespace Plugin.Ixtano.App.Wpf.Converters
{
	/// <title>Адаптер для свойств типа WaitPayResultType</title>
	/// <description>Адаптер для свойств типа WaitPayResultType, который возвращает определённый цвет</description>
	public class WaitPayResultTypeToColorBrushConverter : IValueConverter
	{
		/// <summary>
		/// Green for Paid, red for Canceled, dark grey for every other state, including null.
		/// </summary>
		private readonly Color _red = Color.FromRgb(206, 57, 43);
		private readonly Color _green = Color.FromRgb(26, 128, 26);
		private readonly Color _normal = Color.FromRgb(63, 65, 64);

		/// <summary>
		/// Преобразует значение типа WaitPayResultType в значение типа System.Windows.Media.SolidColorBrush в соответствии с параметром.
		/// </summary>
		/// <param name="value">Исходное значение.</param>
		/// <param name="targetType">Тип целевого свойства привязки.</param>
		/// <param name="parameter">Параметр.</param>
		/// <param name="culture">Используемый языковой стандарт.</param>
		/// <returns>Конвертированное значение.</returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return new SolidColorBrush(_normal);
			}

			if (value is WaitPayResultType)
			{
				var resultType = (WaitPayResultType)value;
				if (resultType == WaitPayResultType.Paid)
				{
					return new SolidColorBrush(_green);
				}
				else if (resultType == WaitPayResultType.Canceled)
				{
					return new SolidColorBrush(_red);
				}
			}

			return new SolidColorBrush(_normal);
		}

		/// <summary>
		/// Обратное преобразование значения типа System.Windows.Media.SolidColorBrush в значение типа WaitPayResultType в соответствии с параметром.
		/// </summary>
		/// <param name="value">Значение, полученное в результате обратного преобразования.</param>
		/// <param name="targetType">Тип целевого свойства привязки.</param>
		/// <param name="parameter">Параметр.</param>
		/// <param name="culture">Используемый языковой стандарт.</param>
		/// <returns>Конвертированное значение.</returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// One-way converter: brushes never convert back to a result type.
			return DependencyProperty.UnsetValue;
		}
	}
}
