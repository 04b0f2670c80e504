/*
 * Keeps one promocode string in the order's external data and reads it back.
 */
namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
    using Resto.Front.Api;

    using IOrder = Resto.Front.Api.Data.Orders.IOrder;

    public static class OrderPromocodesDataExtensions
    {
        private const string PromocodesDataKey = "PromocodesData";

        public static IOrder SetPromocodeData(this IOrder order, string promocode, IOperationService? operationService = null)
        {
            return order.TrySetExternalData(PromocodesDataKey, promocode, operationService);
        }

        public static IOrder ClearPromocodeData(this IOrder order, IOperationService? operationService = null)
        {
            // Clearing writes an empty string under the same key; it does not remove the key, so
            // readers get an empty string after a clear.
            return order.SetPromocodeData(string.Empty, operationService);
        }

        public static string GetPromocodeData(this IOrder order)
        {
            // Only one promocode is kept at a time, because each set overwrites the value under
            // the single key.
            return order.GetExternalData<string>(PromocodesDataKey);
        }
    }
}
