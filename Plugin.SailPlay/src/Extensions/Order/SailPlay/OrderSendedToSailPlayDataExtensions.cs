using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
    /// <summary>
    /// Класс содержит методы расширения для работы с признаком того, что данные заказа отправлены в SailPlay
    /// </summary>
    public static class OrderSendedToSailPlayDataExtensions
    {
        private const string SendedToSailPlayKey = "SendedToSailPlayData";

        /// <summary>
        /// Проверяет, отправлен ли данный заказ в SailPlay
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public static bool IsSendedToSailPlay(this IOrder order)
        {
            // A missing value and false both read as not sent; only a stored true counts.
            return order.GetExternalData<bool?>(SendedToSailPlayKey) is true;
        }


        /// <summary>
        /// Регистрирует данный заказ как отправленный в SailPlay
        /// </summary>
        /// <param name="order"></param>
        /// <param name="operationService"></param>
        /// <returns></returns>
        public static IOrder AsSendedToSailPlay(this IOrder order, IOperationService operationService = null)
        {
            // The flag is stored in the order's external data, so it stays with the order rather
            // than in plugin memory.
            return order.TrySetExternalData(SendedToSailPlayKey, true, operationService);
        }


        /// <summary>
        /// Регистрирует данный заказ как не отправленный в SailPlay
        /// </summary>
        /// <param name="order"></param>
        /// <param name="operationService"></param>
        /// <returns></returns>
        public static IOrder AsUnsendedToSailPlay(this IOrder order, IOperationService operationService = null)
        {
            return order.TrySetExternalData(SendedToSailPlayKey, false, operationService);
        }
    }
}
