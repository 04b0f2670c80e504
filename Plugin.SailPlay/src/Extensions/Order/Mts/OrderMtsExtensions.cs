/*
 * Reports a closed order to the MTS Premium history. Orders that are null, still open, already
 * flagged as sent, or lack a stored premium client id are skipped. Otherwise a history item with
 * no preferences is posted, and the sent flag is set only on an HTTP 200 reply. Errors are logged,
 * and the same order is returned on every path.
 */
using Resto.Front.Api.Data.Orders;
using Serilog;
using System;
using System.Net;

namespace Plugin.SailPlay.App.Extensions.Order.Mts
{
    public static class OrderMtsExtensions
    {
        public static IOrder SendToMts(this IOrder order)
        {
            if (order == null)
                return order;

            if (order.CloseTime == null)
                return order;

            if (order.IsSendedToMts())
                return order;

            try
            {
                Guid? premiumCardId = order.GetPremiumClientId();

                if (premiumCardId == null)
                    return order;

                var response = PluginContext.PremiumClient.SetHistoryItem
                (
                    premiumCardId.Value,
                    PluginContext.MtsConfig.LocationId,
                    order.Id,
                    order.CloseTime.Value,
                    Array.Empty<Clients.MtsPremium.Models.Preference>()
                );

                // Any other status leaves the flag unset, so a later call sends the order again.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    order.AsSendedToMts();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "An error occurred while creating order {OrderNum}:{OrderId} in MTS: {ErrorMessage}", order.Number, order.Id, ex.Message);
            }
            return order;
        }
    }
}
