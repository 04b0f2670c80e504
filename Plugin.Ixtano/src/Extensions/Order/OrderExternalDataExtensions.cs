/*
 * Stores typed values on an order under a string key as compact JSON, and reads them back. Writing
 * falls back through three routes. First it tries the caller's operation service, retrying while
 * the order is locked. If that service's remoting fails, it tries the plugin-wide service with the
 * same retries. Last, it writes through the edit session of the order editor that is currently
 * open.
 */
using System;
using Plugin.Ixtano.App.Models;
using Polly;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Serilog;

namespace Plugin.Ixtano.App.Extensions.Order
{
    public static class OrderExternalDataExtensions
    {
        /// <summary>
        /// A null order is returned unchanged. The returned reference is always the order that was
        /// passed in, because the version SetExternalData re-reads stays local to that call.
        /// </summary>
        public static IOrder TrySetExternalData<T>(this IOrder order, string key, T data, IOperationService operationService)
        {
            if (order != null)
            {
                OrderExternalData<T> externalData = null;
                // Retries up to 20 times, 5 s apart, giving 21 attempts and up to 100 s of
                // waiting. This applies only while the order is reported in use.
                var policy = Policy.Handle<Resto.Front.Api.Exceptions.EntityAlreadyInUseException>()
                    .WaitAndRetry(20, _ => TimeSpan.FromSeconds(5), (ex, timeSpan, retryNumber, context) =>
                    {
                        Log.Information("Set external data failed. ErrorType={ErrorType}. ErrorMessage={ErrorMessage}. Waiting {TimeSpan} before retrying. Attempt number {RetryNumber}.", ex.GetType(), ex.Message, timeSpan, retryNumber);
                    });
                try
                {
                    policy.Execute(() =>
                    {
                        externalData = order.SetExternalData(key, data, operationService);
                    });
                }
                catch (System.Runtime.Remoting.RemotingException)
                {
                    try
                    {
                        // The same retries run against the plugin-wide service. A failure here
                        // other than the order being in use goes straight to the caller, because
                        // sibling catch clauses do not handle exceptions thrown inside a catch
                        // block.
                        policy.Execute(() =>
                        {
                            externalData = order.SetExternalData(key, data, PluginContext.Operations);
                        });
                    }
                    catch (Resto.Front.Api.Exceptions.EntityAlreadyInUseException)
                    {
                        // пробуем сохранить доп. данные используя текущий экземпляр редактора.
                        try
                        {
                            // Writes through the session of the editor that holds the order,
                            // passed in as the second tuple item.
                            PluginContext.Operations.TryEditCurrentOrder((arg) =>
                            {
                                externalData = order.SetExternalData(key, data, arg.Item2);
                            });
                        }
                        catch (NotSupportedException ex)
                        {
                            // A NotSupportedException means the current-editor route is
                            // unavailable. It is logged and the call carries on without the data.
                            Log.Information("External data not set to order {OrderNum}:{OrderId} key:{Key} data:{@Data}: {ErrorMessage}", order.Number, order.Id, key, externalData, ex.Message);
                            // данные не можем сохранить.
                            // возвращаем заказ без изменений
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex, "External data not set to order {OrderNum}:{OrderId} key:{Key} data:{@Data}: {ErrorMessage}", order.Number, order.Id, key, externalData, ex.Message);
                            throw;
                        }
                    }
                }
                catch (Resto.Front.Api.Exceptions.EntityAlreadyInUseException)
                {
                    // пробуем сохранить доп. данные используя текущий экземпляр редактора.
                    try
                    {
                        PluginContext.Operations.TryEditCurrentOrder((arg) =>
                        {
                            externalData = order.SetExternalData(key, data, arg.Item2);
                        });
                    }
                    catch (NotSupportedException ex)
                    {
                        Log.Information("External data not set to order {OrderNum}:{OrderId} key:{Key} data:{@Data}: {ErrorMessage}", order.Number, order.Id, key, externalData, ex.Message);
                        // данные не можем сохранить.
                        // возвращаем заказ без изменений
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "External data not set to order {OrderNum}:{OrderId} key:{Key} data:{@Data}: {ErrorMessage}", order.Number, order.Id, key, externalData, ex.Message);
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    // Any other failure on the first route is logged with the order, key and
                    // value, then rethrown.
                    Log.Error(ex, "External data not set to order {OrderNum}:{OrderId} key:{Key} data:{@Data}: {ErrorMessage}", order.Number, order.Id, key, externalData, ex.Message);
                    throw;
                }
            }
            return order;
        }

        /// <summary>
        /// Re-reads the order, wraps the value in an OrderExternalData wrapper and writes its JSON
        /// under the key, submitting through the given service. Returns the wrapper, or null for a
        /// null order.
        /// </summary>
        public static OrderExternalData<T> SetExternalData<T>(this IOrder order, string key, T data, IOperationService operationService)
        {
            if (order == null)
            {
                return null;
            }
            order = order.GetCurrentVersion();
            var externalData = new OrderExternalData<T>
            {
                Data = data
            };
            var json = externalData.ToJson(Newtonsoft.Json.Formatting.None);

            var editSession = operationService.CreateEditSession();
            editSession.AddOrderExternalData(key, json, true, order);
            editSession.SubmitChanges(operationService);
            Log.Information("Set external data to order {OrderNum}:{OrderId} key:{Key} data:{@Data}", order.Number, order.Id, key, externalData);
            return externalData;
        }

        public static T GetExternalData<T>(this IOrder order, string key)
        {
            // A missing key is read as "{}", which deserializes to a wrapper whose Data was never
            // set from stored JSON.
            var data = PluginContext.Operations.TryGetOrderExternalDataByKey(order, key) ?? "{}";
            var externalData = data.FromJson<OrderExternalData<T>>();
            return externalData.Data;
        }
    }
}
