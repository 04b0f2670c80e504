using System;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace Plugin.SailPlay.App.Workers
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
            // No queue worker exists yet: an empty composite is pushed, so background tasks added
            // later are disposed together with the plugin.
            subscriptions.Push(new CompositeDisposable());
        }
    }
}
