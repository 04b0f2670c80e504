/*
 * Finds an order's customer by looking up only the first id in CustomerIds through the plugin
 * operations; an order with no customer ids gives null.
 */
using System.Linq;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Orders;

namespace Plugin.Test.App.Extensions
{
    public static class OrderExtensions
    {
        public static IClient GetCustomer(this IOrder order)
        {
            if (order.CustomerIds.Any())
            {
                var firstCustomerId = order.CustomerIds.First();
                return PluginContext.Operations.GetClientById(firstCustomerId);
            }
            else return null;
        }
    }    
}
