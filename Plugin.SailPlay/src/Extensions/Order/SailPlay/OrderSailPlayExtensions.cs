using Clients.SailPlay.Enums;
using Clients.SailPlay.Models;
using Plugin.SailPlay.App.ExceptionsHandling;
using Plugin.SailPlay.App.Models;
using Resto.Front.Api.Data.Orders;
using Serilog.Events;
using System;
using System.Collections.Generic;

namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
    /// <summary>
    /// Класс содержит методы расширения для отправки данных заказа в SailPlay
    /// </summary>
    public static class OrderSailPlayExtensions
    {
        /// <summary>
        /// Возвращает номер заказа в SailPlay, который можно будет прочитать и по номеру, и по id
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public static string GetSailPlayOrderNum(this IOrder order)
        {
            if (order == null)
                throw new ArgumentNullException(nameof(order));

            // The id combines the visible order number with the Guid, so the purchase can be found
            // by either; for order 42 it reads "42 / <guid>". Changing the format orphans
            // purchases already sent, since delete and lookup build the same string.
            return $"{order.Number} / {order.Id}";
        }


        /// <summary>
        /// Отправляет данные заказа с кодом подтверждения операции (номером операции) в SailPlay
        /// </summary>
        /// <param name="order"></param>
        /// <param name="calcId"></param>
        /// <param name="phone"></param>
        /// <returns></returns>
        public static IOrder SendToSailPlay(this IOrder order, ulong calcId, string phone)
        {
            if (order == null)
                throw new ArgumentNullException(nameof(order));

            // An order already flagged as sent is returned unchanged, so repeated calls do not
            // create a duplicate purchase.
            if (order.IsSendedToSailPlay())
                return order;

            string orderNum = order.GetSailPlayOrderNum();

            try
            {
                var attrs = order.GetOrderAttributes();

                // This overload is bound to a customer phone and an operation code, and sends no
                // cart, promo codes or point sum.
                var response = PluginContext.PurchaseClient.CreatePurchase

                    ( new Dictionary<Clients.SailPlay.Params.CreatePurchaseParam, object>
                        {
                            { Clients.SailPlay.Params.CreatePurchaseParam.Id, orderNum },
                            { Clients.SailPlay.Params.CreatePurchaseParam.Paid, 1 },
                            { Clients.SailPlay.Params.CreatePurchaseParam.CalcId, calcId },
                            { Clients.SailPlay.Params.CreatePurchaseParam.Attributes, attrs }
                        }

                    ,new KeyValuePair<Clients.SailPlay.Params.UserIdParam, object>(Clients.SailPlay.Params.UserIdParam.Phone, phone)
                    );

                // The order is flagged only on an OK status; any other status or a null response
                // leaves it unflagged, so a later call sends it again.
                if (response?.Data?.Status == ResponceStatus.Ok)
                {
                    order.AsSendedToSailPlay();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so callers always get the order back and
                // cannot tell failure from success except by the sent flag.
                Serilog.Log.Error(ex, "An error occurred while creating order {OrderNum}:{OrderId} in SailPlay: {ErrorMessage}", order.Number, order.Id, ex.Message);
                if (Serilog.Log.IsEnabled(LogEventLevel.Debug))
                {
                    // The detailed dump is written only when Debug logging is enabled.
                    Serilog.Log.Error(ex, "Details: {Details}", ex.GetDetails());
                }
            }
            return order;
        }


        /// <summary>
        /// Отправляет данные заказа в SailPlay с разными механизмами:
        /// Если CloseTime == null, то дальше из метода просто выходится.
        /// Если внезапно уже отправлен, то из метода тоже выходится.
        /// 
        /// Если есть покупатель (CheckinData != null), то отправка идет с использованием методов, которые позволяют получить начисление бонусов.
        /// Если нет покупателя (CheckinData == null), то отправка идет без использования методов, которые позволяют получить начисление бонусов.
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public static IOrder SendToSailPlay(this IOrder order)
        {
            // A null order is returned as is rather than thrown on, unlike the overload with a
            // phone.
            if (order == null)
                return order;

            // позволяет использовать этот метод в обработчике события, который происходит при рассчете заказа, чтобы не трогать заказы, которые еще не закрыты
            // это возможно из-за того, что этот метод вернет исходный заказ, если его закрыли позже или не закрыли.
            if (order.CloseTime == null)
                return order;

            // This check comes after the close check, so an open order is never flagged and is
            // still sent once it closes.
            if (order.IsSendedToSailPlay())
                return order;

            string orderNum = order.GetSailPlayOrderNum();

            try
            {
                var attrs = order.GetOrderAttributes();
                CheckinData checkinData = order.GetCheckinData();

                RestSharp.RestResponse<Clients.SailPlay.ResponceContent.PurchaseResponceContent> response;

                // With check-in data the purchase is tied to the customer's phone and carries the
                // points from the order; without it no user is sent and the point sum is zero.
                if (checkinData != null)
                {
                    response = PluginContext.PurchaseClient.CreatePurchase

                        ( new Dictionary<Clients.SailPlay.Params.CreatePurchaseParam, object>
                            {
                                { Clients.SailPlay.Params.CreatePurchaseParam.Id, orderNum },
                                { Clients.SailPlay.Params.CreatePurchaseParam.Promocodes, new string[] { order.GetPromocodeData() } },
                                { Clients.SailPlay.Params.CreatePurchaseParam.PointSum, order.GetSailPlayPointsCount() },
                                { Clients.SailPlay.Params.CreatePurchaseParam.Cart, order.Items.GetCart() },
                                { Clients.SailPlay.Params.CreatePurchaseParam.Paid, 1 },
                                { Clients.SailPlay.Params.CreatePurchaseParam.Attributes, attrs }
                            }

                        ,new KeyValuePair<Clients.SailPlay.Params.UserIdParam, object>(Clients.SailPlay.Params.UserIdParam.Phone, checkinData.UserPhone)
                        );
                }
                else
                {
                    response = PluginContext.PurchaseClient.CreatePurchase

                        (new Dictionary<Clients.SailPlay.Params.CreatePurchaseParam, object>
                            {
                                { Clients.SailPlay.Params.CreatePurchaseParam.Id, orderNum },
                                { Clients.SailPlay.Params.CreatePurchaseParam.Promocodes, new string[] { order.GetPromocodeData() } },
                                { Clients.SailPlay.Params.CreatePurchaseParam.PointSum, 0 },
                                { Clients.SailPlay.Params.CreatePurchaseParam.Cart, order.Items.GetCart() },
                                { Clients.SailPlay.Params.CreatePurchaseParam.Paid, 1 },
                                { Clients.SailPlay.Params.CreatePurchaseParam.Attributes, attrs }
                            }
                        );
                }

                // Same rule as the other overload: only an OK status marks the order, so failed
                // sends are retried on the next close event.
                if (response?.Data?.Status == ResponceStatus.Ok)
                {
                    order.AsSendedToSailPlay();
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "An error occurred while creating order {OrderNum}:{OrderId} in SailPlay: {ErrorMessage}", order.Number, order.Id, ex.Message);
                if (Serilog.Log.IsEnabled(LogEventLevel.Debug))
                {
                    Serilog.Log.Error(ex, "Details: {Details}", ex.GetDetails());
                }
            }
            return order;
        }


        /// <summary>
        /// Удаляет заказ из SailPlay
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public static RestSharp.RestResponse<Clients.SailPlay.ResponceContent.DeletedPurchaseResponceContent> DeleteFromSailPlay(this IOrder order)
        {
            if (order == null)
                throw new ArgumentNullException(nameof(order));

            var orderNum = order.GetSailPlayOrderNum();

            try
            {
                // The same number format as when creating is used, so only purchases created by
                // this plugin are matched.
                return PluginContext.PurchaseClient.DeletePurchase(orderNum);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "An error occurred while deleting order {OrderNum}:{OrderId} from SailPlay: {ErrorMessage}", order.Number, order.Id, ex.Message);
            }
            // Null means the delete threw and was logged; callers must handle a null response.
            return null;
        }
    }
}
