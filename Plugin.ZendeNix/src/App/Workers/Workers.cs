using System;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace Plugin.ZendeNix.App.Workers
{
    /// <summary>
    /// Запуск всех сторонних асинхронных потоков
    /// </summary>
    public static class Workers
    {
        /// <summary>
        /// Старт всех задач в фоне
        /// </summary>
        public static void Initialize(Stack<IDisposable> subscriptions)
        {
            // Pushes an empty composite, so later background tasks can be added to it and disposed
            // together with the plugin.
            subscriptions.Push(new CompositeDisposable());
        }
    }
}
