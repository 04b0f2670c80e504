/*
 * Reads and writes the SailPlay payment items on an order. The two readers add up the order's
 * payments whose type matches the SailPlay points type or the SailPlay discount type, and give 0
 * when the order or that type is missing. AddSailPlayDiscount takes the cart from the stored
 * marketing calculation and adds the stored points and the cart discount as external payment items
 * in one edit session, then submits it. Failures are logged, not thrown.
 */
namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
    using System;
    using System.Linq;
    using System.Runtime.Remoting;
    using Clients.SailPlay.Models;
    using Resto.Front.Api;
    using PluginContext = Plugin.SailPlay.PluginContext;
    using Resto.Front.Api.Data.Orders;
    using Resto.Front.Api.Data.Payments;
    using Resto.Front.Api.Editors;
    using Serilog;

    using IOrder = Resto.Front.Api.Data.Orders.IOrder;

    public static class OrderPaymentsExtensions
    {
        public static int GetSailPlayPointsCount(this IOrder? order)
        {
            order = order?.GetCurrentVersion();

            if (order is null)
            {
                return 0;
            }

            var paymentType = PluginContext.Operations.GetSailPlayPaymentType();
            if (paymentType is null)
            {
                return 0;
            }

            // The sum is cast to int, which drops any fraction, so payments of 12.5 and 30 give
            // 42.
            return (int)order.Payments.Where(item => item.Type.Id == paymentType.Id).Sum(item => item.Sum);
        }

        public static decimal GetSailPlayDiscountPointsCount(this IOrder? order)
        {
            order = order?.GetCurrentVersion();

            if (order is null)
            {
                return decimal.Zero;
            }

            var paymentType = PluginContext.Operations.GetSailPlayDiscountPaymentType();
            if (paymentType is null)
            {
                return decimal.Zero;
            }

            return order.Payments.Where(item => item.Type.Id == paymentType.Id).Sum(item => item.Sum);
        }

        public static IOrder AddSailPlayDiscount(
            this IOrder order,
            IOperationService? operationService = null)
        {
            // The order's current version is read before its stored data; a null order is returned
            // as is.
            order = order?.GetCurrentVersion();
            if (order is null)
            {
                return order;
            }

            try
            {
                var calcData = order.GetMarketingActionCalcData();
                operationService = operationService ?? PluginContext.Operations;

                // Any status other than Ok leaves the order unchanged, and so does missing
                // calculation data.
                if (!(calcData?.Status == Clients.SailPlay.Enums.ResponceStatus.Ok))
                {
                    return order;
                }

                if (calcData.Cart == null)
                {
                    return order;
                }

                if (calcData.Cart.Positions == null)
                {
                    return order;
                }

                // The discount is the cart's total original price minus its total new price:
                // prices 100 and 50 cut to 90 and 50 give 150 - 140 = 10.
                var oldPrice = calcData.Cart.Positions.Select(i => i.Price).Sum();
                var newPrice = calcData.Cart.Positions.Select(i => i.NewPrice).Sum();
                var discount = oldPrice - newPrice;
                // The points are the value stored by SetPointsData, or 0 when none was stored.
                var points = order.GetPointsData();

                Log.Information("Old SailPlay cart price: {OldPrice}", oldPrice);
                Log.Information("New cart price from SailPlay: {NewPrice}", newPrice);
                Log.Information("Sum of points for substitution in receipt: {Points}", points);
                Log.Information(
                    "Estimated discount amount for substitution in receipt: {Discount}",
                    discount);

                IEditSession editSession;

                // If creating the session on the given service throws a RemotingException, the
                // plugin's own service is used, and the submit below goes through that same
                // service.
                try
                {
                    editSession = operationService.CreateEditSession();
                }
                catch (RemotingException)
                {
                    operationService = PluginContext.Operations;
                    editSession = operationService.CreateEditSession();
                }

                // Points are added before the discount, both on the same session, so one submit
                // commits both; each helper skips an amount of zero or less.
                order = order.AddPoints(points, editSession)
                    .AddDiscount(discount, editSession);

                try
                {
                    // An InvalidOperationException from the submit is only logged at information
                    // level and does not reach the outer handler.
                    editSession.SubmitChanges(operationService);
                }
                catch (InvalidOperationException e)
                {
                    Log.Information(e.Message);
                }
            }
            catch (Exception e)
            {
                // Any other failure is logged as an error, and the order is still returned.
                Log.Error(e, e.Message);
            }

            // This is the version read at the start, not one read again after the submit.
            return order;
        }

        /// <summary>
        /// Adds the discount as one external payment item of the SailPlay discount type; an error
        /// is logged and the order is returned unchanged.
        /// </summary>
        private static IOrder AddDiscount(this IOrder order, decimal discount, IEditSession editSession)
        {
            if (discount <= decimal.Zero)
            {
                return order;
            }

            try
            {
                var paymentType = PluginContext.Operations.GetSailPlayDiscountPaymentType();
                // Each item gets a fresh GUID as its custom data, so two items with the same
                // amount still carry different values.
                var itemData = new ExternalPaymentItemAdditionalData { CustomData = Guid.NewGuid().ToString(), };

                editSession.AddExternalPaymentItem(discount, false, itemData, null, paymentType, order);

                Log.Information(
                    "A discount was added to the order in the amount of: {Discount}",
                    discount);
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to add discount: {ErrorMessage}", e.Message);
            }

            return order;
        }

        /// <summary>
        /// Works like AddDiscount for points, using the SailPlay points payment type.
        /// </summary>
        private static IOrder AddPoints(this IOrder order, decimal points, IEditSession editSession)
        {
            if (points <= decimal.Zero)
            {
                return order;
            }

            try
            {
                var paymentType = PluginContext.Operations.GetSailPlayPaymentType();
                var itemData = new ExternalPaymentItemAdditionalData() { CustomData = Guid.NewGuid().ToString(), };

                editSession.AddExternalPaymentItem(points, false, itemData, null, paymentType, order);

                Log.Information(
                    "A bonus type has been added to the order in the amount of: {Points}",
                    points);
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to add bonus points: {ErrorMessage}", e.Message);
            }

            return order;
        }
    }
}
