/*
 * Stores, clears and reads an order's check-in data under the "CheckinData" key through the shared
 * external-data helpers. Clearing writes null under the same key instead of removing it, so a
 * later read returns null data.
 */
using Plugin.SailPlay.App.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
    public static class OrderCheckinDataExtensions
    {
        private const string CheckinDataKey = "CheckinData";

        public static IOrder SetCheckinData(this IOrder order, CheckinData checkinData, IOperationService operationService = null)
        {
            return order.TrySetExternalData(CheckinDataKey, checkinData, operationService);
        }

        public static IOrder ClearCheckinData(this IOrder order, IOperationService operationService = null)
        {
            return order.SetCheckinData(null, operationService);
        }

        public static CheckinData GetCheckinData(this IOrder order)
        {
            return order.GetExternalData<CheckinData>(CheckinDataKey);
        }
    }
}
