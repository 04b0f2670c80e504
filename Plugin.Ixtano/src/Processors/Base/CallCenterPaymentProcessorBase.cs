/*
 * Watches order changes and payment-screen updates for payments of the type named by
 * PaymentSystemName, and forwards additions and removals to the subclass. At construction it
 * collects the ids of matching payment items in the orders returned by GetOrders(false, false), so
 * those items are not reported as new. A removal is recognized when an order still has external
 * data under the payment type id but no payment of that type, and that data is then cleared.
 * Disposing ends both subscriptions.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Resto.Front.Api;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.OperationContexts;
using Plugin.Ixtano.App.Models;
using Resto.Front.Api.UI;
using Plugin.Ixtano.App.Extensions.Order;

namespace Plugin.Ixtano.App.Processors.Base
{
    internal abstract class CallCenterPaymentProcessorBase : IDisposable
    {
        private bool disposedValue;

        /// <summary>
        /// Ids already seen, seeded at construction; CallPaymentAdded checks and extends this list
        /// so each item is reported at most once.
        /// </summary>
        private readonly List<Guid> _addedPaymentItemIds;
        private readonly CompositeDisposable _subscriptions;

        public abstract string PaymentSystemName { get; }

        protected CallCenterPaymentProcessorBase()
        {
            // PaymentSystemName is read from the base constructor, so an override must not rely on
            // state set in a subclass constructor. Matching is by name, ignoring case.
            _addedPaymentItemIds = PluginContext.Operations.GetOrders(false, false)
                .SelectMany(item => item.Payments)
                .Where(item => string.Equals(item.Type.Name, PaymentSystemName, StringComparison.OrdinalIgnoreCase))
                .Select(item => item.Id)
                .ToList();

            _subscriptions = new CompositeDisposable
            {
                PluginContext.Notifications.OrderChanged
                    .Subscribe(OnOrderChanged),
                PluginContext.Notifications.PaymentScreenUpdated
                    .Subscribe(OnPaymentScreenUpdated)
            };
        }

        private void OnOrderChanged(EntityChangedEventArgs<IOrder> arg)
        {
            try
            {
                // First throws when no payment type has this name; the outer catch logs it and the
                // change is ignored.
                var paymentType = PluginContext.Operations.GetPaymentTypes()
                    .First(item => string.Equals(item.Name, PaymentSystemName, StringComparison.OrdinalIgnoreCase));

                var paymentItem = arg.Entity.Payments.FirstOrDefault(item => item.Type.Id == paymentType.Id);

                // The added and deleted checks sit in separate try blocks, so a failure in one
                // does not skip the other.
                try
                {
                    CallPaymentAdded(arg.Entity, paymentItem);
                }
                catch (Exception ex)
                {
                    Serilog.Log.Error(ex, ex.Message);
                }

                try
                {
                    CallPaymentDeleted(arg.Entity, paymentType);
                }
                catch (Exception ex)
                {
                    Serilog.Log.Error(ex, ex.Message);

                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, ex.Message);
            }
        }

        private void OnPaymentScreenUpdated((PaymentScreenUpdatedContext context, IViewManager vm) args)
        {
            try
            {
                var order = PluginContext.Operations.GetOrderById(args.context.OrderId);

                var paymentType = PluginContext.Operations.GetPaymentTypes()
                    .First(item => string.Equals(item.Name, PaymentSystemName, StringComparison.OrdinalIgnoreCase));

                // Items come from the screen context, and passing the view manager routes the
                // event to the subclass's UI overload.
                var paymentItem = args.context.Payments.FirstOrDefault(item => item.Type.Id == paymentType.Id);

                CallPaymentAdded(order, paymentItem, args.vm);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Null items are ignored. The id is recorded before the handler runs, so a handler that
        /// throws is not called again for that item.
        /// </summary>
        private void CallPaymentAdded(IOrder order, IPaymentItem paymentItem, IViewManager vm = null)
        {
            if (paymentItem != null)
            {
                if (_addedPaymentItemIds.Contains(paymentItem.Id))
                {
                    return;
                }

                _addedPaymentItemIds.Add(paymentItem.Id);

                if (vm == null)
                {
                    OnPaymentAdded(order, paymentItem);
                }
                else
                {
                    OnPaymentAdded(order, paymentItem, vm);
                }

            }
        }

        private void CallPaymentDeleted(IOrder order, IPaymentType paymentType)
        {
            string paymentTypeId = paymentType.Id.ToString();

            var containsPaymentTypeInOrder = order.Payments.Any(item => item.Type.Id == paymentType.Id);

            // External data under the payment type id marks a handled payment;
            // ClickPaymentCustomData is the type read whatever the subclass is.
            var customData = order.GetExternalData<ClickPaymentCustomData>(paymentTypeId);

            if (customData != null && !containsPaymentTypeInOrder)
            {
                OnPaymentDeleted(order, paymentType);
                // The data is cleared after the handler, so a deletion is reported once. If the
                // handler throws, the data remains and a later order change tries again.
                order.TrySetExternalData<ClickPaymentCustomData>(paymentTypeId, null, PluginContext.Operations);
            }
        }

        public abstract void OnPaymentAdded(IOrder order, IPaymentItem paymentItem);

        public abstract void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IViewManager vm);

        public abstract void OnPaymentDeleted(IOrder order, IPaymentType paymentType);

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing. From the finalizer only the flag is set, because the
            // subscriptions are managed objects.
            if (!disposedValue)
            {
                if (disposing)
                {
                    _subscriptions.Dispose();
                }

                disposedValue = true;
            }
        }

        ~CallCenterPaymentProcessorBase()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }        
    }
}
