/*
 * Looks up the PayMe payment types among the terminal's payment types: one by its payment system
 * key, and one for the call centre by its name. A miss or any error is logged and gives null, so
 * callers must check the result.
 */
using Resto.Front.Api;
using Resto.Front.Api.Data.Payments;
using Serilog;
using System;
using System.Linq;

namespace Plugin.Ixtano.App.Extensions.PayMe
{
    /// <summary>
    /// Предоставляет методы расширения для <see cref="IOperationService"/>
    /// </summary>
    public static class PayMeOperationServiceExtensions
    {
        /// <summary>
        /// Получить тип оплаты PayMe
        /// </summary>
        public static IPaymentType GetPayMePaymentType(this IOperationService operationService)
        {
            try
            {
                // First throws InvalidOperationException when no type has the key "paymepay"; the
                // catch turns it into null.
                return operationService
                    .GetPaymentTypes()
                    .First(item => operationService.GetPaymentSystemKey(item) == "paymepay");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Не удалось получить тип оплаты: {ErrorMessage}", ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Получить тип оплаты PayMe для колл центра
        /// </summary>
        public static IPaymentType GetPayMeCallCenterPaymentType(this IOperationService operationService)
        {
            try
            {
                // The name match ignores case, and only the first matching type is returned.
                return operationService
                    .GetPaymentTypes()
                    .First(item => string.Equals(item.Name, "PayMe КЦ", StringComparison.OrdinalIgnoreCase));
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Не удалось получить тип оплаты: {ErrorMessage}", ex.Message);
                return null;
            }
        }
    }
}
