using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using System;

namespace Plugin.SailPlay.App.Extensions.Order.Mts
{
    /// <summary>
    /// Класс содержит методы расширения для работы с Id для премиум карты МТС
    /// </summary>
    public static class OrderMtsPremiumClientIdExtensions
    {
        private const string PremiumClientIdKey = "PremiumClientIdData";

        /// <summary>
        /// Регистрирует Id для премиум карты МТС
        /// </summary>
        /// <param name="order"></param>
        /// <param name="clientId"></param>
        /// <param name="operationService"></param>
        /// <returns></returns>
        public static IOrder SetPremiumClientId(this IOrder order, Guid clientId, IOperationService operationService = null)
        {
            // The id goes into the order's external data, where SendToMts reads it when the order
            // closes.
            return order.TrySetExternalData(PremiumClientIdKey, clientId, operationService);
        }


        /// <summary>
        /// Возвращает Id для премиум карты МТС, сохраненный в заказе
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public static Guid? GetPremiumClientId(this IOrder order)
        {
            // Null means no premium card was attached, and SendToMts then skips the order.
            return order.GetExternalData<Guid?>(PremiumClientIdKey);
        }
    }
}
