/*
 * Adds the plugin's buttons to the POS: a loyalty button on the order edit screen and, when the
 * MTS Premium option is enabled in config, a configuration entry in the plugins menu. All buttons
 * and the culture subscription are held in one CompositeDisposable. On a culture change it is
 * disposed and rebuilt so the captions are localized again. The order button clears SailPlay
 * payments and then opens the action selector.
 */
namespace Plugin.SailPlay.App.Handlers;

using System;
using System.Reactive.Disposables;

using Extensions;

using Resto.Front.Api;
using PluginContext = Plugin.SailPlay.PluginContext;

using Serilog;

public sealed class PluginButtonsEventsHandler : IDisposable
{
    private CompositeDisposable _disposable;

    public PluginButtonsEventsHandler()
    {
        SetUp();
    }

    public void Dispose()
    {
        _disposable?.Dispose();
    }

    private void OnCurrentCultureChanged((System.Globalization.CultureInfo beforeChange, System.Globalization.CultureInfo afterChange) args)
    {
        try
        {
            // Disposing drops the current buttons and subscription before SetUp adds them again
            // with captions in the new culture.
            _disposable?.Dispose();
            this.SetUp();
        }
        catch (Exception e)
        {
            Log.Error(e, e.Message);
        }
    }

    private void SetUp()
    {
        try
        {
            // A new composite replaces the old one. Failures while building it are logged and not
            // rethrown.
            _disposable = new CompositeDisposable
            {
                PluginContext
                    .Notifications
                    .CurrentCultureChanged
                    .Subscribe(OnCurrentCultureChanged),
                PluginContext
                    .Operations
                    .AddButtonToOrderEditScreen(Helpers.CultureHelper.GetCultureString("string_loyalty_program"), OnOrderScreenButton)
            };

            // The config flag is read only when SetUp runs.
            if (PluginContext.Config.EnabledMtsPremium)
            {
                _disposable.Add(PluginContext.Operations.AddButtonToPluginsMenu(
                    Helpers.CultureHelper.GetCultureString("string_mts_premium_configuration"),
                    OpenMtsPremiumConfigurator
                ));
            }
        }
        catch (Exception e)
        {
            Log.Error(e, e.Message);
        }
    }

    private void OpenMtsPremiumConfigurator((Resto.Front.Api.UI.IViewManager viewManager, IReceiptPrinter receiptPrinter) arg)
    {
        try
        {
            PluginContext.ViewSession.ShowView(() => Wpf.Views.Config.MtsPremiumConfiguratorView.Generator(arg.viewManager));
        }
        catch (Exception e)
        {
            Log.Error(e, e.Message);
        }
        finally
        {
            // The view session is closed after showing, whether or not ShowView failed.
            PluginContext.ViewSession.Close();
        }
    }

    private void OnOrderScreenButton((Resto.Front.Api.Data.Orders.IOrder order, IOperationService operationService, Resto.Front.Api.UI.IViewManager viewManager) arg)
    {
        try
        {
            // Delivery orders get no view, but the outer finally block still closes the view
            // session.
            if (arg.order is Resto.Front.Api.Data.Orders.IDeliveryOrder)
            {
                // Currently the data on delivery orders is not synchronized with Plugin database.
                // When a delivery order is closed, the useful data is already cleared, so Plugin
                // have no information to send to Sailplay.
                // This problem only can be solved using Delivery Plugin product from iiko team.
                return;
            }

            try
            {
                // The session comes from the button's operation service but is submitted through
                // PluginContext.Operations.
                arg.operationService.CreateEditSession()
                    .ClearSailPlayPrefers(arg.order)
                    .SubmitChanges(PluginContext.Operations);
            }
            catch (InvalidOperationException)
            {
                // The order does not allow editing
            }
            catch (Exception e)
            {
                // Other clearing errors are logged at information level. In every case, the
                // finally block below still opens the action selector.
                Log.Information(e, e.Message);
            }
            finally
            {
                PluginContext.ViewSession.ShowView(() => Wpf.Views.ActionSelectorView.Generator(
                    orderId: arg.order.Id,
                    viewManager: arg.viewManager,
                    onException: ex =>
                    {
                        Log.Error(ex, ex.Message);
                    },
                    operationService: arg.operationService
                ));
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "An error occurred while processing a button click on the order editor screen: {ErrorMessage}", e.Message);
        }
        finally
        {
            // Closes the view session on every path, including the early return for delivery
            // orders.
            PluginContext.ViewSession.Close();
        }
    }
}
