namespace Plugin.SailPlay.App.Handlers;

using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;

using Extensions.Order.Mts;
using Extensions.Order.SailPlay;

using Resto.Front.Api;
using PluginContext = Plugin.SailPlay.PluginContext;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;

using Serilog;

/// <summary>
/// Reports closed orders to the loyalty and premium services and withdraws reversed ones.
/// </summary>
public sealed class OrderEventsHandler : IDisposable
{
    private CompositeDisposable _disposable;

    public OrderEventsHandler()
    {
        this.SetUp();
    }

    public void Dispose()
    {
        _disposable?.Dispose();
    }

    private void SetUp()
    {
        _disposable = new CompositeDisposable
        {
            PluginContext.Notifications
                .OrderChanged
                .Select(e => e.Entity)
                .Subscribe(
                    order =>
                    {
                    },
                    OnOrderChangedError
                ),
            PluginContext.Notifications
                .OrderChanged
                .Where(e => e.EventType == EntityEventType.Updated)
                .Where(e => e.Entity.Status == OrderStatus.Closed)
                .Subscribe(PayAndCloseOrder),
            PluginContext.Notifications
                .OrderStorned
                .Subscribe(DeleteOrderFromSailPlay),
        };
    }

    private void PayAndCloseOrder(EntityChangedEventArgs<IOrder> args)
    {
        Task.Run(() =>
        {
            try
            {
                // Delivery orders are skipped because their data is already cleared when they
                // close.
                if (args.Entity is IDeliveryOrder)
                {
                    // Currently the data on delivery orders is not synchronized with Plugin database.
                    // When a delivery order is closed, the useful data is already cleared, so Plugin
                    // have no information to send to Sailplay.
                    // This problem only can be solved using Delivery Plugin product from iiko team.
                }
                else
                {
                    // If SendToSailPlay throws, SendToMts is not reached for that order.
                    args.Entity.SendToSailPlay();
                    args.Entity.SendToMts();
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Event {EventName} failed with error: {ErrorMessage}", nameof(PayAndCloseOrder), e.Message);
            }
        });
    }

    /// <summary>
    /// Unlike PayAndCloseOrder, this runs on the notification thread.
    /// </summary>
    private void DeleteOrderFromSailPlay((IOrder order, Guid id, IUser waiter) arg)
    {
        try
        {
            // Currently the data on delivery orders is not synchronized with Plugin database.
            // When a delivery order is closed, the useful data is already cleared, so Plugin
            // have no information to send to Sailplay.
            // This problem only can be solved using Delivery Plugin product from iiko team.
            if (arg.order is IDeliveryOrder)
            {
                return;
            }

            DeleteOrderFromSailPlay(arg.order);
        }
        catch (Exception e)
        {
            Log.Error(e, "Event {EventName} failed with error: {ErrorMessage}", nameof(DeleteOrderFromSailPlay), e.Message);
        }
    }

    private void DeleteOrderFromSailPlay(IOrder order)
    {
        order.DeleteFromSailPlay();
    }

    private void OnOrderChangedError(Exception exception)
    {
        Log.Error(exception, exception?.Message);

        // Disposes every subscription, then builds them all again so order events keep arriving
        // after an error.
        _disposable?.Dispose();
        this.SetUp();
    }
}
