/*
 * Attaches typed values to an order under a string key and reads them back, wrapping each value in
 * OrderExternalData<T> and storing it as JSON. TrySetExternalData controls the write: it runs
 * SetExternalData under a retry policy, and on some failures it runs it again with a different
 * operation service. SetExternalData does a single write. It re-reads the current order, opens an
 * edit session, adds the data and submits the change. GetExternalData reads the stored JSON and
 * returns the wrapped Data.
 */
using System;
using Plugin.SailPlay.App.Models;
using Polly;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.SailPlay.App.Extensions.Order
{
    public static class OrderExternalDataExtensions
    {
        public static IOrder TrySetExternalData<T>(this IOrder order, string key, T data, IOperationService operationService = null)
        {
            if (order == null)
            {
                // A null order is handed back unchanged and nothing is written.
                return order;
            }
            else
            {
                OrderExternalData<T> externalData = null;

                // This is one initial try plus up to five retries, each 500 ms apart, so at most
                // six attempts and about 2.5 s of waiting. Only the in-use and modified exceptions
                // are retried, and each retry is logged first.
                var policy = Policy
                    .Handle<EntityAlreadyInUseException>()
                    .Or<EntityModifiedException>()
                    .WaitAndRetry(
                        5,
                        item => TimeSpan.FromMilliseconds(500),
                        (ex, timeSpan, retryNumber, context) => Log.Information(
                            "Set external data failed. ErrorType={ErrorType}. ErrorMessage={ErrorMessage}. Waiting {TimeSpan} before retrying. Attempt number {RetryNumber}.",
                            ex.GetType(),
                            ex.Message,
                            timeSpan,
                            retryNumber));

                try
                {
                    // The caller's service may be null, in which case SetExternalData falls back
                    // to PluginContext.Operations.
                    policy.Execute(() =>
                    {
                        externalData = SetExternalData(
                            order: order,
                            key: key,
                            data: data,
                            operationService: operationService);
                    });
                }
                catch (System.Runtime.Remoting.RemotingException)
                {
                    try
                    {
                        // After a remoting failure, the whole retry sequence runs again against
                        // PluginContext.Operations instead of the caller's service.
                        policy.Execute(() =>
                        {
                            externalData = SetExternalData(
                                order: order,
                                key: key,
                                data: data,
                                operationService: PluginContext.Operations);
                        });
                    }
                    catch (EntityAlreadyInUseException)
                    {
                        try
                        {
                            // If the order is still in use after the retries, the write goes
                            // through the current order's edit, using the second item of the
                            // supplied tuple as the operation service.
                            PluginContext.Operations.TryEditCurrentOrder(arg => 
                            {
                                externalData = SetExternalData(
                                    order: order,
                                    key: key,
                                    data: data,
                                    operationService: arg.Item2);
                            });
                        }
                        catch (NotSupportedException ex)
                        {
                            // NotSupportedException is logged and swallowed, so the method still
                            // returns the order. externalData may still be null here because the
                            // assignment did not finish.
                            Log.Information("External data not set to order {OrderNum}:{OrderId} key:{Key} data:{@Data}: {ErrorMessage}", order.Number, order.Id, key, externalData, ex.Message);
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex, "External data not set to order {OrderNum}:{OrderId} key:{Key} data:{@Data}: {ErrorMessage}", order.Number, order.Id, key, externalData, ex.Message);
                            throw;
                        }
                    }
                }
                catch (EntityAlreadyInUseException)
                {
                    // This is reached when all six attempts with the caller's service ended in
                    // EntityAlreadyInUseException. An EntityModifiedException that outlasts the
                    // retries falls through to the general catch below and is rethrown.
                    try
                    {
                        PluginContext.Operations.TryEditCurrentOrder(arg => 
                        {
                            externalData = SetExternalData(
                                order: order,
                                key: key,
                                data: data,
                                operationService: arg.Item2);
                        });
                    }
                    catch (NotSupportedException ex)
                    {
                        Log.Information("External data not set to order {OrderNum}:{OrderId} key:{Key} data:{@Data}: {ErrorMessage}", order.Number, order.Id, key, externalData, ex.Message);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "External data not set to order {OrderNum}:{OrderId} key:{Key} data:{@Data}: {ErrorMessage}", order.Number, order.Id, key, externalData, ex.Message);
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "External data not set to order {OrderNum}:{OrderId} key:{Key} data:{@Data}: {ErrorMessage}", order.Number, order.Id, key, externalData, ex.Message);
                    throw;
                }

                // Returns the reference passed in, not the re-read version that SetExternalData
                // used.
                return order;
            }
        }

        private static OrderExternalData<T> SetExternalData<T>(this IOrder order, string key, T data, IOperationService operationService = null)
        {
            if (order == null)
            {
                return null;
            }
            else
            {
                // A null service falls back to the plugin-wide operations.
                operationService = operationService ?? PluginContext.Operations;

                var externalData = new OrderExternalData<T>
                {
                    Data = data
                };

                var jsonData = externalData.ToJson();

                var session = operationService.CreateEditSession();

                // The change is added against the order's latest state instead of the possibly
                // stale instance the caller holds.
                order = order.GetCurrentVersion();

                session.AddOrderExternalData(key, jsonData, true, order);
                session.SubmitChanges(operationService);

                Log.Information("Set external data to order {OrderNum}:{OrderId} key:{Key} data:{@Data}", order.Number, order.Id, key, externalData);

                return externalData;
            }
        }

        /// <summary>
        /// A missing key yields "{}", which deserializes to a wrapper whose Data was not set from
        /// JSON.
        /// </summary>
        public static T GetExternalData<T>(this IOrder order, string key)
        {
            var jsonData = PluginContext.Operations.TryGetOrderExternalDataByKey(order, key) ?? "{}";

            var result = jsonData.FromJson<OrderExternalData<T>>();

            return result.Data;
        }
    }
}
