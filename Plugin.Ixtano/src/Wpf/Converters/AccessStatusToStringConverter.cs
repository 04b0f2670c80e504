using Plugin.Ixtano.App.Wpf.Enums;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Plugin.Ixtano.App.Wpf.Converters
{
	/// <title>Адаптер для свойств типа AccessStatus</title>
	/// <description>Адаптер для свойств типа AccessStatus, который возвращает строковое представление</description>
	public class AccessStatusToStringConverter : IValueConverter
	{
		/// <summary>
		/// Display texts in Russian for the three states: success, not checked and error.
		/// </summary>
		private const string SuccessResultValue = "Успешно";
		private const string NoneResultValue = "Не проверено";
		private const string FailResultValue = "Ошибка";

		/// <summary>
		/// Преобразует значение типа AccessStatus в значение типа System.String в соответствии с параметром.
		/// </summary>
		/// <param name="value">Исходное значение.</param>
		/// <param name="targetType">Тип целевого свойства привязки.</param>
		/// <param name="parameter">Параметр.</param>
		/// <param name="culture">Используемый языковой стандарт.</param>
		/// <returns>Конвертированное значение.</returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null value reads as "not checked", not as an error, unlike the colour converter,
			// which shows red.
			if (value == null)
			{
				return NoneResultValue;
			}

			if (value is AccessStatus)
			{
				var access = (AccessStatus)value;
				if (access == AccessStatus.Success)
				{
					return SuccessResultValue;
				}
				else if (access == AccessStatus.Fail)
				{
					return FailResultValue;
				}
				else if(access == AccessStatus.None)
				{
					return NoneResultValue;
				}
			}

			// Values of other types and undefined enum values also read as "not checked".
			return NoneResultValue;
		}

		/// <summary>
		/// Обратное преобразование значения типа System.String в значение типа AccessStatus в соответствии с параметром.
		/// </summary>
		/// <param name="value">Значение, полученное в результате обратного преобразования.</param>
		/// <param name="targetType">Тип целевого свойства привязки.</param>
		/// <param name="parameter">Параметр.</param>
		/// <param name="culture">Используемый языковой стандарт.</param>
		/// <returns>Конвертированное значение.</returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// One-way only: displayed text is never parsed back into a status.
			return DependencyProperty.UnsetValue;
		}
	}
}
