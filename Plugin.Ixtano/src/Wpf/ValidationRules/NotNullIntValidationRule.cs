/*
 * Accepts any value whose text parses as a 32-bit integer, such as "-5"; null, "1.5" and numbers
 * beyond int range fail.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Plugin.Ixtano.App.Wpf.ValidationRules
{
    internal sealed class NotNullIntValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (int.TryParse(value?.ToString(), out var _))
            {
                return new ValidationResult(true, null);
            }

            return new ValidationResult(false, "Адрес сервера не корректен");
        }
    }
}
