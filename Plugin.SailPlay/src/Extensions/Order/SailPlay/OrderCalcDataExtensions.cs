/*
 * Runs the SailPlay purchase calculation for an order and stores the response on the order as
 * external data. MarketingActionCalc first re-reads the order. It then takes the phone from the
 * check-in data and gathers the promo code, the cart and the purchase attributes, and calls
 * PurchaseClient.Calc. After the call it records a timeout flag depending on whether an HTTP
 * status came back. It saves the response only when its status is Ok and saves null otherwise.
 * GetMarketingActionCalcData reads back whatever was saved last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Clients.SailPlay.Enums;
using Clients.SailPlay.Params;
using Clients.SailPlay.ResponceContent;
using Plugin.SailPlay.App.Extensions.Order;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Serilog;

namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
    public static class OrderCalcDataExtensions
    {
        const int VerboseDefaultValue = 1;
        private const string MarketingActionCalcDataKey = "MarketingActionCalcData";

        public static IOrder SetMarketingActionCalcData(this IOrder order, CalcResponceContent calcData, IOperationService operationService = null)
        {
            return order.TrySetExternalData(MarketingActionCalcDataKey, calcData, operationService);
        }

        public static CalcResponceContent GetMarketingActionCalcData(this IOrder order)
        {
            return order.GetExternalData<CalcResponceContent>(MarketingActionCalcDataKey);
        }

        public static IOrder MarketingActionCalc(this IOrder order, IOperationService operationService = null)
        {
            try
            {
                // A null order, or one the service cannot find, makes the method return null
                // without calling SailPlay.
                order = order?.GetCurrentVersion();

                if (order == null)
                {
                    return null;
                }

                var purchaseAttributes = order.GetOrderAttributes();

                var checkinData = order.GetCheckinData();

                // A blank phone is sent as null.
                var phone = checkinData?.UserPhone.NullIfWhiteSpace();

                // This gives a one-element list, or an empty one when the promo code is null or
                // blank, so the request gets an empty array rather than a blank code.
                var promocodeData = new List<string>()
                {
                    order.GetPromocodeData() ?? string.Empty
                }.Where(item => !string.IsNullOrWhiteSpace(item)).ToList();

                var result = PluginContext.PurchaseClient.Calc(
                    new Dictionary<CalcParam, object>
                    {
                        { CalcParam.UserPhone, phone },
                        { CalcParam.PromoCode, promocodeData.ToArray() },
                        { CalcParam.Cart, order.Items.GetCart() },
                        { CalcParam.Verbose, VerboseDefaultValue },
                        { CalcParam.PurchaseAttributes, purchaseAttributes }
                    });

                // Status 0, the default, means no HTTP status came back, so the timeout flag is
                // set to true. Any real status, even an error, clears it by passing null.
                if (result.StatusCode == default(HttpStatusCode))
                {
                    order = order.SetTimeoutData(true, operationService);
                }
                else
                {
                    order = order.SetTimeoutData(null, operationService);
                }

                var calcResponceContent = result.Data;

                // A result that is not Ok overwrites the stored data with null, so no earlier
                // successful result is left on the order.
                if (calcResponceContent?.Status == ResponceStatus.Ok)
                {
                    order.SetMarketingActionCalcData(calcResponceContent, operationService);
                }
                else
                {
                    order.SetMarketingActionCalcData(null, operationService);
                }

                return order;
            }
            catch (Exception ex)
            {
                // The exception is logged and then rethrown to the caller.
                Log.Error(ex, ex.Message);
                throw;
            }
        }
    }
}
