/*
 * Stores and reads a per-position gift flag in the order's external data, under a key built by
 * putting the position id into a fixed pattern, so each position of an order has its own flag.
 */
namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
    using Resto.Front.Api;

    using IOrder = Resto.Front.Api.Data.Orders.IOrder;

    public static class OrderGiftDataExtensions
    {
        private const string PositionAsGiftKey = "PositionAsGift:{0}";

        public static bool PositionIsGift(this IOrder order, System.Guid positionId)
        {
            // A position with no stored flag reads as not a gift.
            return order.GetExternalData<bool?>(string.Format(PositionAsGiftKey, positionId)) ?? false;
        }

        public static IOrder SetPositionAsGift(
            this IOrder order,
            System.Guid positionId,
            IOperationService? operationService = null)
        {
            return order.TrySetExternalData(string.Format(PositionAsGiftKey, positionId), true, operationService);
        }
    }
}
