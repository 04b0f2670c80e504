/*
 * Pushes a CompositeDisposable holding a new TimeToCoockingDetectWorker onto the caller's stack,
 * so disposing that entry disposes the worker.
 */
namespace Plugin.Ixtano.App.Workers
{
    using System.Collections.Generic;
    using System.Reactive.Disposables;

    public static class Workers
    {
        public static void Initialize(Stack<System.IDisposable> subscriptions)
        {
            subscriptions.Push(new CompositeDisposable
            {
                new TimeToCoockingDetectWorker(),
            });
        }
    }
}
