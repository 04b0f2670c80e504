/*
 * Creates the example worker with a ten-second interval, started by default. The worker goes into
 * a composite disposable pushed onto the caller's subscription stack, so the caller can dispose it
 * later.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Plugin.Test.App.Extensions;

namespace Plugin.Test.App.Workers
{
    public static class Workers 
    {
        public static void Initialize(Stack<IDisposable> subscriptions)
        {
            subscriptions.Push(new CompositeDisposable
            {
                new ExampleWorker(TimeSpan.FromSeconds(10)),
            });
        }
    }
}
