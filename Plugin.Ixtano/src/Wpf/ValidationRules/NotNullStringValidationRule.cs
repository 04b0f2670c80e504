/*
 * Passes only strings with at least one non-whitespace character. Blank strings fail with one
 * message, and non-string values, including null, fail with another.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Plugin.Ixtano.App.Wpf.ValidationRules
{
    internal sealed class NotNullStringValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value is string text)
            {
                if (string.IsNullOrWhiteSpace(text))
                {
                    return new ValidationResult(false, "Значение не может быть пустым");
                }

                return new ValidationResult(true, null);
            }

            return new ValidationResult(false, "Значение должно быть строкой");
        }
    }
}
