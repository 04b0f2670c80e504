/*
 * Hosts a small Nancy HTTP server on port 9002 that returns orders from the plugin context as
 * JSON. RunSelfHostServer starts the host and hands it to the caller's disposal stack. Each
 * request to OldOrders first passes through its Before hook, which logs it, and then reaches a
 * route handler. Handlers call AuthCheck first, then read query parameters and fetch orders
 * through PluginContext.Operations. Authorization failures return 401; any other exception is
 * logged and returns 500.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nancy;
using Nancy.Hosting.Self;
using Newtonsoft.Json;
using Plugin.Test.App.Extensions;
using Resto.Front.Api.Data.Orders;
using Serilog;

// ReSharper disable PossibleInvalidCastException
// ReSharper disable StringLiteralTypo
// ReSharper disable InconsistentNaming

namespace Plugin.Test.TestCases.Examples
{
    /// <summary>
    /// Пример использования
    /// </summary>
    public static class NancyExamples
    {
        /// <summary>
        /// Holds the running host; a second call to RunSelfHostServer replaces this reference,
        /// while disposal goes through the subscriptions stack.
        /// </summary>
        private static NancyHost Host;

        /// <summary>
        /// Запускаем сервер для обработки внешних запросов
        /// </summary>
        /// <param name="subscriptions"></param>
        public static void RunSelfHostServer(Stack<IDisposable> subscriptions)
        {
            // RewriteLocalhost lets the listener answer on any host name for this port, not only
            // localhost. CreateAutomatically lets Nancy create a missing URL reservation, and
            // exceptions the host does not handle go to the Serilog log.
            var configuration = new HostConfiguration
            {
                RewriteLocalhost = true,
                UnhandledExceptionCallback = ex => Log.Error(ex, ex.Message),
                UrlReservations = new UrlReservations {CreateAutomatically = true},
            };
            var uri = new UriBuilder("http://localhost:9002").Uri;
            Host = new NancyHost(configuration, uri);
            Host.Start();
            // The caller owns the host from here, and disposing the stack entry stops the server.
            subscriptions.Push(Host);
        }

        /// <summary>
        /// Базовый класс всех модулей
        /// </summary>
        public class ModuleBase : NancyModule
        {
            /// <summary>
            /// Проверяем авторизационный токен: он должен совпасть с ServerToken из config.xml; пока тот не задан, отказываем всем.
            /// </summary>
            /// <exception cref="UnauthorizedAccessException"></exception>
            public void AuthCheck()
            {
                // The token comes from the query string, so a request without ?token= yields null
                // and is rejected by the first check.
                var token = (string) Request.Query.token;
                if (token == null) throw new UnauthorizedAccessException("Авторизационный токен не может быть пустым");
                var serverToken = PluginContext.Config.ServerToken;
                // An empty configured token fails every request, so the endpoints stay closed
                // until ServerToken is set.
                if (string.IsNullOrEmpty(serverToken) || token != serverToken) throw new UnauthorizedAccessException("Авторизационный токен указан не верно");
            }
        }


        /// <summary>
        /// Получение истории заказов
        /// /orders?orderId[guid]&dateFrom[dateTimeOffset]&dateTo[dateTimeOffset]&isClosed[0,1]&isBill[0,1]
        /// </summary>
        public class OldOrders : ModuleBase
        {
            public OldOrders()
            {
                // Logs the method, URL, client address, form, headers and cookies of every request
                // to this module; returning null lets the request go on to its route.
                Before += context =>
                {
                    Log.Information("{Method} {Url}\n  UserHostAddress: {UserHostAddress}\n\n  Form: {@Form}\n  Headers: {@Headers}\n  Cookies: {@Cookies}",
                        Request.Method,
                        Request.Url.ToString(),
                        Request.UserHostAddress,
                        Request.Form,
                        Request.Headers,
                        Request.Cookies);

                    return null;
                };

                Get("/orders", args => GetOrders());
                Get("/v1/get_old_order", args => GetOldOrder());
                // /add_guest is bound to the same handler as /v1/get_old_order, so both return a
                // past order.
                Get("/add_guest", args => GetOldOrder());
            }

            /// <summary>
            /// Список всех заказов
            /// http://127.0.0.1:9002/orders?orderId&dateFrom&dateTo&isClosed&isBill
            /// </summary>
            /// <returns></returns>
            private object GetOrders()
            {
                try
                {
                    // Runs before any parsing, so an unauthorized caller gets 401 whatever the
                    // other parameters are.
                    AuthCheck();

                    // Absent parameters fall back to defaults: Guid.Empty and the DateTimeOffset
                    // extremes mean no filter, isClosed defaults to 0 (open orders only) and
                    // isBill to -1 (no filter).
                    Guid orderId = (Guid?) Request.Query.orderId ?? Guid.Empty;
                    DateTimeOffset dateFrom = (DateTimeOffset?) Request.Query.dateFrom ?? DateTimeOffset.MinValue;
                    DateTimeOffset dateTo = (DateTimeOffset?) Request.Query.dateTo ?? DateTimeOffset.MaxValue;
                    int isClosed = (int?) Request.Query.isClosed ?? 0;
                    int isBill = (int?) Request.Query.isBill ?? -1;

                    // -1 is accepted here although the message names only 0 and 1; it turns the
                    // filter off.
                    if (!new[] {-1, 0, 1}.Any(i => i == isClosed))
                        return Response.AsText("Value 'isClosed' is not correct[0,1].").WithStatusCode(HttpStatusCode.BadRequest);
                    if (!new[] {-1, 0, 1}.Any(i => i == isBill))
                        return Response.AsText("Value 'isBill' is not correct[0,1].").WithStatusCode(HttpStatusCode.BadRequest);
                    // With only dateFrom given, dateTo stays MaxValue and this check passes.
                    if (dateFrom > dateTo)
                        return Response.AsText("The 'dateFrom' cannot exceed the 'date_to'.").WithStatusCode(HttpStatusCode.BadRequest);

                    // Delivery orders are dropped, and each date filter compares OpenTime only
                    // when its bound differs from the default.
                    var orders = PluginContext.Operations.GetOrders(false, false)
                        .Where(order => order as IDeliveryOrder == null)
                        .Where(order => orderId == Guid.Empty || order.Id == orderId)
                        .Where(order => dateFrom == DateTimeOffset.MinValue || order.OpenTime >= dateFrom)
                        .Where(order => dateTo == DateTimeOffset.MaxValue || order.OpenTime <= dateTo)
                        .Where(order =>
                        {
                            // isClosed=1 keeps orders that have a CloseTime, 0 keeps those without
                            // one, and -1 keeps all; the isBill filter below applies the same rule
                            // to BillTime.
                            if (isClosed == -1) return true;
                            if (isClosed == 1 && order.CloseTime != null) return true;
                            return isClosed == 0 && order.CloseTime == null;
                        })
                        .Where(order =>
                        {
                            if (isBill == -1) return true;
                            if (isBill == 1 && order.BillTime != null) return true;
                            return isBill == 0 && order.BillTime == null;
                        })
                        .ToList();

                    // amount is the count as a string, so three matching orders give "3"; the list
                    // is serialized beside it with indented formatting.
                    var result = new
                            {
                                code = "200",
                                amount = orders.Count().ToString(),
                                orders
                            }
                            .ToJson(Formatting.Indented);

                    return Response.AsText(result, "application/json; charset=utf-8").WithStatusCode(HttpStatusCode.OK);
                }
                catch (UnauthorizedAccessException ex)
                {
                    // Authorization failures return the exception message with 401 and are not
                    // logged.
                    return Response.AsText(ex.Message).WithStatusCode(HttpStatusCode.Unauthorized);
                }
                catch (Exception ex)
                {
                    // Any other failure is logged, and its message is returned with 500.
                    Log.Error(ex, ex.Message);
                    return Response.AsText(ex.Message).WithStatusCode(HttpStatusCode.InternalServerError);
                }
            }

            private object GetOldOrder()
            {
                try
                {
                    AuthCheck();
                    // A missing orderId or orderNum is passed on as Guid.Empty or -1; how those
                    // values are read is left to GetPastOrder.
                    Guid orderId = (Guid?) Request.Query.orderId ?? Guid.Empty;
                    int orderNum = (int?) Request.Query.orderNum ?? -1;
                    var order = PluginContext.Operations.GetPastOrder(orderId, orderNum);
                    string json = order.ToJson(Formatting.Indented);

                    return Response.AsText(json, "application/json; charset=utf-8").WithStatusCode(HttpStatusCode.OK);
                }
                catch (UnauthorizedAccessException ex)
                {
                    return Response.AsText(ex.Message).WithStatusCode(HttpStatusCode.Unauthorized);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, ex.Message);
                    return Response.AsText(ex.Message).WithStatusCode(HttpStatusCode.InternalServerError);
                }
            }
        }
    }
}
