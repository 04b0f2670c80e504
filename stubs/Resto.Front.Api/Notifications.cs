// Stands in for the front terminal's notification service: each notification is a plain subject that
// the terminal fires synchronously on the caller's thread; a handler's exception reaches the caller
// (that is how a plug-in cancels an operation).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Screens;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.OperationContexts;
using Resto.Front.Api.UI;
using Resto.Front.Api.Stand.Entities;

namespace Resto.Front.Api.Stand
{
    public sealed class NotificationSubject<T> : IObservable<T>
    {
        private readonly object _sync = new object();
        private List<IObserver<T>> _observers = new List<IObserver<T>>();

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (observer == null) throw new ArgumentNullException(nameof(observer));
            lock (_sync) _observers = new List<IObserver<T>>(_observers) { observer };
            // Disposing one subscription removes every subscription of the same observer, so an
            // observer subscribed twice stops hearing both. An Rx Subject removes only the
            // subscription that was disposed.
            return new Unsubscriber(() => { lock (_sync) _observers = _observers.Where(o => o != observer).ToList(); });
        }

        public int Count { get { lock (_sync) return _observers.Count; } }

        /// Calls every observer in turn on this thread; an observer's exception stops the round and reaches the caller.
        public void Fire(T value)
        {
            List<IObserver<T>> observers;
            lock (_sync) observers = _observers;
            foreach (var observer in observers)
                observer.OnNext(value);
        }
    }

    public sealed class HandlerChain<TArg, TResult> : IHandlerChain<TArg, TResult>
    {
        private readonly object _sync = new object();
        private List<Func<TArg, TResult>> _handlers = new List<Func<TArg, TResult>>();

        public IDisposable Subscribe(Func<TArg, TResult> handler)
        {
            if (handler == null) throw new ArgumentNullException(nameof(handler));
            lock (_sync) _handlers = new List<Func<TArg, TResult>>(_handlers) { handler };
            return new Unsubscriber(() => { lock (_sync) _handlers = _handlers.Where(h => h != handler).ToList(); });
        }

        /// Calls the handlers in turn until one returns a value accepted by <paramref name="handled"/>; returns that value (default when none).
        public TResult Fire(TArg arg, Func<TResult, bool> handled)
        {
            List<Func<TArg, TResult>> handlers;
            lock (_sync) handlers = _handlers;
            foreach (var handler in handlers)
            {
                var result = handler(arg);
                if (handled(result))
                    return result;
            }
            return default;
        }
    }

    internal sealed class Unsubscriber : IDisposable
    {
        private Action _dispose;
        public Unsubscriber(Action dispose) { _dispose = dispose; }
        public void Dispose() { System.Threading.Interlocked.Exchange(ref _dispose, null)?.Invoke(); }
    }

    public sealed class NotificationService : INotificationService
    {
        public NotificationSubject<EntityChangedEventArgs<IOrder>> OrderChangedSubject { get; } = new NotificationSubject<EntityChangedEventArgs<IOrder>>();
        public NotificationSubject<EntityChangedEventArgs<IDeliveryOrder>> DeliveryOrderChangedSubject { get; } = new NotificationSubject<EntityChangedEventArgs<IDeliveryOrder>>();
        public NotificationSubject<(IOrder order, IPointOfSale pointOfSale, IOperationService operationService, IViewManager viewManager, INavigatingToPaymentScreenOperationContext context)> NavigatingToPaymentScreenSubject { get; } = new NotificationSubject<(IOrder, IPointOfSale, IOperationService, IViewManager, INavigatingToPaymentScreenOperationContext)>();
        public NotificationSubject<(PaymentScreenUpdatedContext context, IViewManager vm)> PaymentScreenUpdatedSubject { get; } = new NotificationSubject<(PaymentScreenUpdatedContext, IViewManager)>();
        public NotificationSubject<(IReceiptPrinter receiptPrinter, IViewManager viewManager)> CafeSessionOpeningSubject { get; } = new NotificationSubject<(IReceiptPrinter, IViewManager)>();
        public NotificationSubject<(IReceiptPrinter receiptPrinter, IViewManager viewManager)> CafeSessionClosingSubject { get; } = new NotificationSubject<(IReceiptPrinter, IViewManager)>();
        public NotificationSubject<(IOrder order, IUser user, IViewManager viewManager)> BeforeDeleteOrderSubject { get; } = new NotificationSubject<(IOrder, IUser, IViewManager)>();
        public HandlerChain<(string barcodeValue, IOrder order, IOperationService operationService, IViewManager viewManager), bool> OrderEditBarcodeScannedChain { get; } = new HandlerChain<(string, IOrder, IOperationService, IViewManager), bool>();
        public NotificationSubject<(IOrder order, Guid id, IUser waiter)> OrderStornedSubject { get; } = new NotificationSubject<(IOrder, Guid, IUser)>();
        public NotificationSubject<IScreen> ScreenChangedSubject { get; } = new NotificationSubject<IScreen>();
        public NotificationSubject<(CultureInfo before, CultureInfo after)> CurrentCultureChangedSubject { get; } = new NotificationSubject<(CultureInfo, CultureInfo)>();

        public IObservable<EntityChangedEventArgs<IOrder>> OrderChanged => OrderChangedSubject;
        public IObservable<EntityChangedEventArgs<IDeliveryOrder>> DeliveryOrderChanged => DeliveryOrderChangedSubject;
        public IObservable<(IOrder order, IPointOfSale pointOfSale, IOperationService operationService, IViewManager viewManager, INavigatingToPaymentScreenOperationContext context)> NavigatingToPaymentScreen => NavigatingToPaymentScreenSubject;
        public IObservable<(PaymentScreenUpdatedContext context, IViewManager vm)> PaymentScreenUpdated => PaymentScreenUpdatedSubject;
        public IObservable<(IReceiptPrinter receiptPrinter, IViewManager viewManager)> CafeSessionOpening => CafeSessionOpeningSubject;
        public IObservable<(IReceiptPrinter receiptPrinter, IViewManager viewManager)> CafeSessionClosing => CafeSessionClosingSubject;
        public IObservable<(IOrder order, IUser user, IViewManager viewManager)> BeforeDeleteOrder => BeforeDeleteOrderSubject;
        public IHandlerChain<(string barcodeValue, IOrder order, IOperationService operationService, IViewManager viewManager), bool> OrderEditBarcodeScanned => OrderEditBarcodeScannedChain;
        public IObservable<(IOrder order, Guid id, IUser waiter)> OrderStorned => OrderStornedSubject;
        public IObservable<IScreen> ScreenChanged => ScreenChangedSubject;
        public IObservable<(CultureInfo before, CultureInfo after)> CurrentCultureChanged => CurrentCultureChangedSubject;
    }
}
