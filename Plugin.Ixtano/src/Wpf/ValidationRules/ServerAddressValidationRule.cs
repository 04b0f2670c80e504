/*
 * Treats any string that UriBuilder can parse as a valid server address. UriBuilder adds an http
 * scheme to text that has none, so a bare host name passes. Non-string values, including null,
 * fail with the final message.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Plugin.Ixtano.App.Wpf.ValidationRules
{
    internal sealed class ServerAddressValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value is string text)
            {
                try
                {
                    new UriBuilder(text);

                    return new ValidationResult(true, null);
                }
                catch (UriFormatException)
                {
                    return new ValidationResult(false, "Введен не корректный сервер");
                }
                catch (ArgumentNullException)
                {
                    return new ValidationResult(false, "Необходимо ввести адрес сервера");
                }
            }

            return new ValidationResult(false, "Адрес сервера не корректен");
        }
    }
}
