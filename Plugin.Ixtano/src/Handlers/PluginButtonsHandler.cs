/*
 * Adds three configurator buttons to the terminal's plugins menu, and each one opens its settings
 * view in the plugin's view session. The registrations are held together so that one Dispose
 * removes every button.
 */
using Plugin.Ixtano.App.Wpf.Views.Configs;
using Serilog;
using System;
using System.Reactive.Disposables;

namespace Plugin.Ixtano.App.Handlers
{
    public sealed class PluginButtonsHandler : IDisposable
    {
        /// <summary>
        /// Holds the registrations of all three buttons.
        /// </summary>
        private readonly IDisposable _subscription;

        internal PluginButtonsHandler()
        {
            var compositeDisposable = new CompositeDisposable();

            // The buttons are added in the order PayMe, Click, Ixtano Epos.
            compositeDisposable.Add(PluginContext.Operations.AddButtonToPluginsMenu("Конфигуратор PayMe", OpenPayMeConfigurator));
            compositeDisposable.Add(PluginContext.Operations.AddButtonToPluginsMenu("Конфигуратор Click", OpenClickConfigurator));
            compositeDisposable.Add(PluginContext.Operations.AddButtonToPluginsMenu("Конфигуратор Ixtano Epos", OpenIxtanoConfigurator));
            _subscription = compositeDisposable;
        }

        /// <summary>
        /// Opens the Ixtano settings view built with the view manager from the callback. Errors are
        /// logged, so a failing view never throws back into the menu.
        /// </summary>
        private void OpenIxtanoConfigurator((Resto.Front.Api.UI.IViewManager, Resto.Front.Api.IReceiptPrinter) arg)
        {
            try
            {
                PluginContext.ViewSession.ShowView(() => IxtanoConfiguratorView.Generator(arg.Item1));
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Same pattern as the Ixtano configurator: log the error and never throw from the menu
        /// callback.
        /// </summary>
        private void OpenClickConfigurator((Resto.Front.Api.UI.IViewManager, Resto.Front.Api.IReceiptPrinter) arg)
        {
            try
            {
                PluginContext.ViewSession.ShowView(() => ClickConfiguratorView.Generator(arg.Item1));
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Same pattern as the Ixtano configurator: log the error and never throw from the menu
        /// callback.
        /// </summary>
        private void OpenPayMeConfigurator((Resto.Front.Api.UI.IViewManager, Resto.Front.Api.IReceiptPrinter) arg)
        {
            try
            {
                PluginContext.ViewSession.ShowView(() => PayMeConfiguratorView.Generator(arg.Item1));
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        public void Dispose()
        {
            _subscription.Dispose();
            // There is no finalizer here, so this call has nothing to suppress.
            GC.SuppressFinalize(this);
        }
    }
}
