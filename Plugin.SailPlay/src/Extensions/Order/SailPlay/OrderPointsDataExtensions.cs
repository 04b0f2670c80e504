/*
 * Stores an integer points count in the order's external data and reads it back, with 0 when
 * nothing was stored.
 */
namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
    using Resto.Front.Api;

    using IOrder = Resto.Front.Api.Data.Orders.IOrder;

    public static class OrderPointsDataExtensions
    {
        private const string PointsDataKey = "PointsData";

        public static IOrder SetPointsData(
            this IOrder order,
            int points,
            IOperationService? operationService = null)
        {
            return order.TrySetExternalData(PointsDataKey, points, operationService);
        }

        /// <summary>
        /// AddSailPlayDiscount uses this value as the amount of the points payment.
        /// </summary>
        public static int GetPointsData(this IOrder order)
        {
            return order.GetExternalData<int?>(PointsDataKey) ?? 0;
        }
    }
}
