/*
 * Builds the purchase attributes sent with an order: payment and delivery types, open and close
 * times, cashier and waiter ids, the points total from the check-in data, and four optional string
 * values. Each helper turns part of the order into a string or null and catches its own
 * exceptions, logging them or falling back to a fixed text, so one failing attribute does not stop
 * the others.
 */
namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
    using System;
    using System.Linq;
    using Clients.SailPlay.Models;
    using Helpers;
    using Mts;
    using Resto.Front.Api.Data.Orders;
    using Resto.Front.Api.Data.Payments;
    using Serilog;

    using IOrder = Resto.Front.Api.Data.Orders.IOrder;

    public static class OrderSailPlayAttributesExtensions
    {
        public static PurchaseAttributes GetOrderAttributes(this IOrder order)
        {
            if (order is null)
            {
                // A null order gives null instead of an attributes object.
                return default!;
            }

            // With no check-in data, BeforeTotalPoints stays null.
            var checkin = order.GetCheckinData();

            return new PurchaseAttributes()
            {
                PaymentType = order.GetPaymentType(),
                DeliveryType = order.GetDeliveryType(),
                OpenDateTime = order.OpenTime,
                CloseDateTime = order.CloseTime,
                CashierId = order.Cashier?.Id,
                WaiterId = order.Waiter?.Id,
                BeforeTotalPoints = checkin?.TotalPoints,
                NotDiscount = order.GetNotDiscountValue(),
                Timeout = order.GetTimeoutValue(),
                Premium = order.GetPremiumValue(),
                Source = order.GetSourceValue()
            };
        }

        /// <summary>
        /// Gives "true" only when the premium status is AttributeAdded; any other status or an
        /// error gives null.
        /// </summary>
        private static string? GetPremiumValue(this IOrder order)
        {
            try
            {
                if (order.GetPremiumStatus() is Clients.MtsPremium.Enum.PremiumStatus.AttributeAdded)
                {
                    return "true";
                }
            }
            catch (Exception e)
            {
                Log.Error(
                    e,
                    "An error occurred while attempting to determine the value of the Premium attribute: {ErrorMessage}",
                    e.Message);
            }

            return null;
        }

        /// <summary>
        /// Gives the origin name in upper case for a delivery order, and null for other orders or
        /// when there is no origin name.
        /// </summary>
        private static string? GetSourceValue(this IOrder order)
        {
            try
            {
                if (order is IDeliveryOrder deliveryOrder)
                {
                    return deliveryOrder?.OriginName?.ToUpper();
                }
            }
            catch (Exception e)
            {
                Log.Error(
                    e,
                    "An error occurred while attempting to determine the value of the Premium attribute: {ErrorMessage}",
                    e.Message);
            }

            return null;
        }

        /// <summary>
        /// Delivery orders never get a timeout value; for other orders the stored timeout data
        /// becomes lower-case text, or null when none is stored.
        /// </summary>
        private static string? GetTimeoutValue(this IOrder order)
        {
            if (order is IDeliveryOrder)
            {
                return null;
            }

            try
            {
                var timeout = order.GetTimeoutData();

                return timeout?.ToString().ToLower();
            }
            catch (Exception e)
            {
                Log.Error(
                    e,
                    "An error occurred while attempting to determine the value of the Timeout attribute: {ErrorMessage}",
                    e.Message);
            }

            return null;
        }

        /// <summary>
        /// Gives null for delivery orders and for orders with no payments. Otherwise it gives
        /// "true" when the SailPlay discount payments add up to zero or less, as with cash only,
        /// and null when a SailPlay discount was applied.
        /// </summary>
        private static string? GetNotDiscountValue(this IOrder order)
        {
            if (order is IDeliveryOrder)
            {
                return null;
            }

            try
            {
                if (!order.Payments.Any())
                {
                    return null;
                }

                if (order.GetSailPlayDiscountPointsCount() <= decimal.Zero)
                {
                    return "true";
                }
            }
            catch (Exception e)
            {
                Log.Error(
                    e,
                    "An error occurred while attempting to determine the value of the NotDiscount attribute: {ErrorMessage}",
                    e.Message);
            }

            return null;
        }

        /// <summary>
        /// Non-delivery orders are "Common"; a delivery order gives the name of its service type,
        /// or "Delivery" when that cannot be read.
        /// </summary>
        private static string GetDeliveryType(this IOrder order)
        {
            if (order is IDeliveryOrder deliveryOrder)
            {
                try
                {
                    return deliveryOrder.OrderType.OrderServiceType.ToString();
                }
                catch (Exception)
                {
                    return "Delivery";
                }
            }

            return "Common";
        }

        private static string GetPaymentType(this IOrder order)
        {
            try
            {
                var discountPaymentType = PluginContext.Operations.GetSailPlayDiscountPaymentType();
                var pointsPaymentType = PluginContext.Operations.GetSailPlayPaymentType();

                // Both SailPlay payment types are left out before the rest are grouped by kind.
                // Cash plus card plus a SailPlay points payment gives two kinds and "Combined",
                // cash alone gives that kind's name, and nothing left gives "None".
                var types = order.Payments
                    .Where(item => item.Type.Id != discountPaymentType.Id)
                    .Where(item => item.Type.Id != pointsPaymentType.Id)
                    .GroupBy(item => item.Type.Kind)
                    .Select(item => item.Key);

                var count = types?.Count() ?? 0;

                if (count == 1)
                {
                    return types.First().ToString();
                }
                else if (count > 1)
                {
                    return "Combined";
                }
                else
                {
                    return "None";
                }
            }
            catch (Exception)
            {
                // Any exception, including one from the SailPlay payment type lookups, also gives
                // "None".
                return "None";
            }
        }
    }
}
