using Clients.MtsPremium.Enum;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.SailPlay.App.Extensions.Order.Mts
{
    /// <summary>
    /// Класс содержит методы расширения для работы со статусом премиум для карты МТС
    /// </summary>
    public static class OrderMtsPremiumStatusExtensions
    {
        private const string PremiumStatusKey = "PremiumStatusData";

        /// <summary>
        /// Регистрирует статус премиум для карты лояльности
        /// </summary>
        /// <param name="order"></param>
        /// <param name="status"></param>
        /// <param name="operationService"></param>
        /// <returns></returns>
        public static IOrder SetPremiumStatus(this IOrder order, PremiumStatus status, IOperationService operationService = null)
        {
            // The status is kept in the order's external data under its own key.
            return order.TrySetExternalData(PremiumStatusKey, status, operationService);
        }


        /// <summary>
        /// Возвращает статус премиум для карты лояльности, сохраненный в заказе
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public static PremiumStatus GetPremiumStatus(this IOrder order)
        {
            // A missing status returns the enum's default value, so an unset status cannot be told
            // apart from that value.
            return order.GetExternalData<PremiumStatus?>(PremiumStatusKey).GetValueOrDefault();
        }
    }
}
