/*
 * Re-reads an order by its id so callers get its latest stored version; a null order is looked up
 * by an empty Guid.
 */
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;

namespace Plugin.SailPlay.App.Extensions.Order
{
    public static class OrderExtensions
    {
        public static IOrder GetCurrentVersion(this IOrder order)
        {
            return PluginContext.Operations.GetOrderById(order?.Id ?? System.Guid.Empty);
        }
    }
}
