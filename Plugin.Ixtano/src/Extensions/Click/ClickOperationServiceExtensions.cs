/*
 * Looks up the Click payment types among the terminal's payment types: one by its payment system
 * key, and one for the call centre by its name. Each lookup turns a miss or any error into a
 * logged error and a null result, so callers must check for null.
 */
using System;
using System.Linq;
using Resto.Front.Api;
using Resto.Front.Api.Data.Payments;
using Serilog;

namespace Plugin.Ixtano.App.Extensions.Click
{
    /// <summary>
    /// Предоставляет методы расширения для <see cref="IOperationService"/>
    /// </summary>
    public static class ClickOperationServiceExtensions
    {
        /// <summary>
        /// Получить тип оплаты Click
        /// </summary>
        public static IPaymentType GetClickPaymentType(this IOperationService operationService)
        {
            try
            {
                // First throws InvalidOperationException when no type has the key "clickpay"; the
                // catch below turns that into null.
                return operationService
                    .GetPaymentTypes()
                    .First(item => operationService.GetPaymentSystemKey(item) == "clickpay");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Не удалось получить тип оплаты: {ErrorMessage}", ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Получить тип оплаты Click для колл центра
        /// </summary>
        public static IPaymentType GetClickCallCenterPaymentType(this IOperationService operationService)
        {
            try
            {
                // The name match ignores case, so "click кц" also matches, and only the first
                // matching type is returned.
                return operationService
                    .GetPaymentTypes()
                    .First(item => string.Equals(item.Name, "Click КЦ", StringComparison.OrdinalIgnoreCase));
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Не удалось получить тип оплаты: {ErrorMessage}", ex.Message);
                return null;
            }
        }
    }
}
