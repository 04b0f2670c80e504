/*
 * True when the order's origin name, upper-cased, equals EVO; a null order or a null origin name
 * gives false.
 */
using Resto.Front.Api.Data.Orders;

namespace Plugin.SailPlay.App.Extensions
{
    public static class DeliveryOrderExtensions
    {
        public static bool IsBraveNia(this IDeliveryOrder deliveryOrder) => deliveryOrder?.OriginName?.ToUpper() == "EVO";
    }
}
