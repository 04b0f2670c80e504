/*
 * Subscribes to OrderChanged with an empty handler and keeps the subscription on the caller's
 * stack.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Serilog;

namespace Plugin.Test.TestCases.Examples
{
    public static class OrderExamples
    {
        public static void OrderChanged(Stack<IDisposable> subscriptions)
        {
            subscriptions.Push(PluginContext.Notifications.OrderChanged.Subscribe(
                 param =>
                 {

                 }));
        }
    }
}
