using System;
using Resto.Front.Api.Data.Screens;
using Serilog;

namespace Plugin.ZendeNix.App.Handlers.IikoNotifications
{
    /// <summary>
    /// Closes the guest-screen view that CollectData opens once the cashier leaves the payment
    /// screen, so it does not stay up when no payment popup closes it.
    /// </summary>
    public sealed class NavigatingScreenEventsHandler : IDisposable
    {
        private readonly IDisposable _subscription;

        public NavigatingScreenEventsHandler()
        {
            _subscription = PluginContext.Notifications.ScreenChanged.Subscribe(OnScreenChanged);
        }

        private void OnScreenChanged(IScreen screen)
        {
            try
            {
                PluginContext.ViewControllerSecond.Close();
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
