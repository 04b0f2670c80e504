/*
 * Limits the wait to a whole number of minutes from 1 to 60 inclusive: 0 and 61 fail with range
 * messages and 60 passes. Text that does not parse as an integer falls through to the final
 * message.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Plugin.Ixtano.App.Wpf.ValidationRules
{
    internal sealed class WaitingForPaymentInMinutesValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (int.TryParse(value?.ToString(), out int minutes))
            {
                if (minutes <= 0)
                {
                    return new ValidationResult(false, "Время ожидание не может быть меньше или равно нулю");
                }

                if (minutes > 60)
                {
                    return new ValidationResult(false, "Время ожидание не может превышать 60 минут");
                }

                return new ValidationResult(true, null);
            }

            return new ValidationResult(false, "Адрес сервера не корректен");
        }
    }
}
