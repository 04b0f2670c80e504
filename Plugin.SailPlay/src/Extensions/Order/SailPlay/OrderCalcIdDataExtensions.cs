/*
 * Saves a calculation id on an order under the "CalcIdData" key and reads it back. It is written
 * as a plain UInt64 and read as a nullable UInt64 through the shared JSON wrapper.
 */
using System;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
    public static class OrderCalcIdDataExtensions
    {
        private const string CalcIdDataKey = "CalcIdData";

        public static IOrder SetCalcIdData(this IOrder order, UInt64 calcId, IOperationService operationService = null)
        {
            return order.TrySetExternalData(CalcIdDataKey, calcId, operationService);
        }

        public static UInt64? GetCalcIdData(this IOrder order)
        {
            return order.GetExternalData<UInt64?>(CalcIdDataKey);
        }
    }
}
