using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.SailPlay.App.Extensions.Order.Mts
{
    /// <summary>
    /// Класс содержит методы расширения для работы с признаком того, что данные заказа отправлены в МТС
    /// </summary>
    public static class OrderSendedToMtsDataExtensions
    {
        private const string SendedToMtsKey = "SendedToMtsData";

        /// <summary>
        /// Проверяет, отправлен ли данный заказ в МТС
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public static bool IsSendedToMts(this IOrder order)
        {
            // Only a stored true counts as sent; missing or false both allow sending.
            return order.GetExternalData<bool?>(SendedToMtsKey) is true;
        }


        /// <summary>
        /// Регистрирует данный заказ как отправленный в МТС
        /// </summary>
        /// <param name="order"></param>
        /// <param name="operationService"></param>
        /// <returns></returns>
        public static IOrder AsSendedToMts(this IOrder order, IOperationService operationService = null)
        {
            // This flag stops SendToMts from sending the same order twice.
            return order.TrySetExternalData(SendedToMtsKey, true, operationService);
        }


        /// <summary>
        /// Регистрирует данный заказ как не отправленный в МТС
        /// </summary>
        /// <param name="order"></param>
        /// <param name="operationService"></param>
        /// <returns></returns>
        public static IOrder AsUnsendedToMts(this IOrder order, IOperationService operationService = null)
        {
            // Clearing the flag lets the next close event send the order again.
            return order.TrySetExternalData(SendedToMtsKey, false, operationService);
        }
    }
}
