/*
 * Reacts to the cashier's screen navigation. Before the payment screen opens, it optionally starts
 * a check-in by the guest's phone, calls ShowRetryCalcIfError and applies the SailPlay discount.
 * When the order edit screen appears, it either marks an already sent order as unsent, or clears
 * SailPlay payments and shows a guest or action view. On any other screen it closes the open
 * plugin view. Both handlers share PluginContext.ViewSession, and both subscriptions stay active
 * until Dispose.
 */
namespace Plugin.SailPlay.App.Handlers;

using System;
using System.Reactive.Disposables;
using System.Windows;

using Extensions;
using Extensions.Order.SailPlay;

using Helpers;

using Resto.Front.Api;
using PluginContext = Plugin.SailPlay.PluginContext;

using Serilog;

public sealed class NavigatingScreenEventsHandler : IDisposable
{
    private readonly CompositeDisposable _disposable;

    public NavigatingScreenEventsHandler()
    {
        // Both subscriptions are collected so that a single Dispose detaches them.
        _disposable = new CompositeDisposable
        {
            PluginContext.Notifications.NavigatingToPaymentScreen.Subscribe(OnNavigatingToPaymentScreen),
            PluginContext.Notifications.ScreenChanged.Subscribe(OnScreenChanged),
        };
    }

    public void Dispose()
    {
        _disposable?.Dispose();
    }

    private void OnNavigatingToPaymentScreen(
        (
            Resto.Front.Api.Data.Orders.IOrder order,
            Resto.Front.Api.Data.Organization.IPointOfSale pointOfSale,
            IOperationService operationService,
            Resto.Front.Api.UI.IViewManager viewManager,
            Resto.Front.Api.OperationContexts.INavigatingToPaymentScreenOperationContext context
        ) arg)
    {
        // Cancellation is rethrown so it reaches the caller; other errors are only logged. The
        // finally block closes the plugin view session whatever the outcome.
        try
        {
            OnNavigatingToPaymentScreen(arg.order, arg.operationService, arg.viewManager);
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception e)
        {
            Log.Error(e, "An error occurred while executing the transition to payment screen script: {ErrorMessage}", e.Message);
        }
        finally
        {
            PluginContext.ViewSession.Close();
        }
    }

    private void OnNavigatingToPaymentScreen(Resto.Front.Api.Data.Orders.IOrder order, IOperationService operationService, Resto.Front.Api.UI.IViewManager viewManager)
    {
        try
        {
            // Orders with nothing to pay, and delivery orders, are left untouched.
            if (order.ResultSum <= decimal.Zero)
            {
                return;
            }

            if (order is Resto.Front.Api.Data.Orders.IDeliveryOrder)
            {
                return;
            }

            Log.Information("Proceed to the payment screen.");

            try
            {
                try
                {
                    // optional
                    var userPhone = order.GetCheckinData()?.UserPhone;
                    // Check-in is best effort: a failure is logged and the discount step still
                    // runs.
                    if (!string.IsNullOrWhiteSpace(userPhone))
                    {
                        PluginContext.UserClient.CheckinStart(order.GetCheckinData().UserPhone);
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e, e.Message);
                }

                // ShowRetryCalcIfError runs before AddSailPlayDiscount. An
                // InvalidOperationException from either call is logged at information level only,
                // while cancellation again propagates.
                viewManager.ShowRetryCalcIfError(operationService, order);
                order.AddSailPlayDiscount(operationService);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (InvalidOperationException e)
            {
                Log.Information(e.Message);
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception e)
        {
            Log.Error(e, e.Message);
        }
    }

    private void OnScreenChanged(Resto.Front.Api.Data.Screens.IScreen screen)
    {
        // The work runs on a thread-pool task, so the notification returns at once and errors are
        // logged there instead of reaching the caller.
        System.Threading.Tasks.Task.Run(() =>
        {
            try
            {
                if (screen is Resto.Front.Api.Data.Screens.IOrderEditScreen orderEditScreen)
                {
                    PluginContext.Operations.TryEditCurrentOrder(args =>
                    {
                        // An order already sent to SailPlay is only marked unsent. SailPlay
                        // payments are cleared and a view is shown only for orders not yet sent.
                        if (args.order.IsSendedToSailPlay())
                        {
                            args.order.AsUnsendedToSailPlay(args.operationService);
                        }
                        else
                        {
                            try
                            {
                                ClearOrder(args);
                            }
                            catch (InvalidOperationException)
                            {
                            }
                            catch (Exception e)
                            {
                                Log.Error(e, e.Message);
                            }

                            var checkinData = orderEditScreen.Order.GetCheckinData();
                            // Without check-in data, the action selector opens; with it, the guest
                            // information view opens for the same order.
                            if (checkinData == null)
                            {
                                PluginContext.ViewSession.ShowView(() => Wpf.Views.ActionSelectorView.Generator(
                                    orderId: orderEditScreen.Order.Id,
                                    viewManager: args.viewManager,
                                    onException: ex =>
                                    {
                                        Log.Error(ex, ex.Message);
                                    },
                                    operationService: args.operationService
                                ));
                            }
                            else
                            {
                                PluginContext.ViewSession.ShowView(() => Wpf.Views.OrderGuestInfoView.Generator(
                                    orderEditScreen.Order.Id,
                                    args.viewManager,
                                    ex =>
                                    {
                                        Log.Error(ex, ex.Message);
                                    },
                                    args.operationService
                                ));
                            }
                        }
                    });
                }
                else
                {
                    var window = PluginContext.ViewSession.CurrentView;
                    // A WPF window must be closed on its own dispatcher thread, hence
                    // Dispatcher.Invoke. When no view is open, nothing happens.
                    window?.Dispatcher.Invoke(window.Close);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "An error occurred while going to the order screen: {ErrorMessage}", e.Message);
            }
        });
    }

    private void ClearOrder((Resto.Front.Api.Data.Orders.IOrder order, IOperationService operationService, Resto.Front.Api.UI.IViewManager viewManager) arg)
    {
        // Creates a session, queues removal of SailPlay payments and submits it through the same
        // operation service.
        arg.operationService.CreateEditSession()
            .ClearSailPlayPrefers(arg.order)
            .SubmitChanges(arg.operationService);
    }
}
