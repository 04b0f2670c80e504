using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
    /// <summary>
    /// Класс содержит методы расширения для работы с признаком того, что время закрытия заказа попадает временной интервал на который распространяется скидка SailPlay
    /// </summary>
    public static class OrderTimeoutDataExtensions
    {
        private const string TimeoutDataKey = "TimeoutData";

        /// <summary>
        /// Залаблять значение признака того, попадает ли время закрытия заказа на интервал на который распространяется скидка SailPlay
        /// </summary>
        /// <param name="order"></param>
        /// <param name="value"></param>
        /// <param name="operationService"></param>
        /// <returns></returns>
        public static IOrder SetTimeoutData(this IOrder order, bool? value, IOperationService operationService = null)
        {
            // Null is allowed and stored as is, so the flag has three states: unknown, inside and
            // outside the interval.
            return order.TrySetExternalData(TimeoutDataKey, value, operationService);
        }


        /// <summary>
        /// Возвращает значение признака того, попадает ли время закрытия заказа на интервал на который распространяется скидка SailPlay
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public static bool? GetTimeoutData(this IOrder order)
        {
            // Null means the flag was never set or was cleared.
            return order.GetExternalData<bool?>(TimeoutDataKey);
        }
    }
}
