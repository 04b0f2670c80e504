using System;
using Plugin.ZendeNix.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.ZendeNix.App.Handlers.IikoIntegration
{
    /// <summary>
    /// Adds the plugins-menu button that opens the register (POS) settings dialog. Disposing this
    /// removes the button.
    /// </summary>
    public sealed class ButtonPosSettingHandler : IDisposable
    {
        private readonly IDisposable _subscription;

        public ButtonPosSettingHandler()
        {
            _subscription = PluginContext.Operations.AddButtonToPluginsMenu("ZendeNix: настройки кассы", OpenSettingPos);
        }

        /// <summary>
        /// A failure to open the window is only logged, so it never escapes into the front end.
        /// </summary>
        private void OpenSettingPos((IViewManager viewManager, IReceiptPrinter printer) arg)
        {
            try
            {
                PluginContext.ViewController.ShowView(() => SettingPosView.Generator(arg.viewManager, Log.Logger, PluginContext.PosClient));
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        public void Dispose()
        {
            _subscription.Dispose();
        }
    }
}
