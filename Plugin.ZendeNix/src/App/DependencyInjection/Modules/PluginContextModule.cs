using System;
using Awesome.Iiko.ViewSession;
using Awesome.Iiko.ViewSession.Enums;
using Clients.ZendeNix.Models;
using Clients.ZendeNix.Payment;
using Clients.ZendeNix.Pos;
using Ninject;
using Ninject.Modules;
using Plugin.ZendeNix.App.Helpers;
using Plugin.ZendeNix.App.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;
using Serilog;

namespace Plugin.ZendeNix.App.DependencyInjection.Modules
{
    /// <summary>
    /// Сервисный модуль
    /// </summary>
    public class PluginContextModule : NinjectModule
    {
        /// <summary>
        /// Placeholder PIN of the terminal user the plugin acts as (the same one the other plugins use).
        /// </summary>
        private const string IikoUserPin = "<IIKO_USER_PIN>";

        /// <inheritdoc/>
        public override void Load()
        {
            Bind<ILog>().ToMethod(context => Resto.Front.Api.PluginContext.Log);
            Bind<ICredentials>().ToMethod(context => Resto.Front.Api.PluginContext.Operations.AuthenticateByPin(IikoUserPin));
            Bind<IServiceProvider>().ToMethod(context => Resto.Front.Api.PluginContext.Services);
            Bind<ILicensingService>().ToMethod(context => Resto.Front.Api.PluginContext.Licensing);
            Bind<IOperationService>().ToMethod(context => Resto.Front.Api.PluginContext.Operations);
            Bind<INotificationService>().ToMethod(context => Resto.Front.Api.PluginContext.Notifications);
            Bind<IPluginIntegrationService>().ToMethod(context => Resto.Front.Api.PluginContext.Integration);

            Bind<IPluginConfig>().ToMethod(context => ConfigManager.PluginConfigLoad()).InSingletonScope();
            // A singleton, since the register settings dialog writes PosKey into it.
            Bind<IZendeNixConfig>().ToMethod(context => ConfigManager.ZendeNixConfigLoad()).InSingletonScope();

            // The main screen and the guest screen each get their own view session.
            Bind<IViewSession>().ToMethod(context => new ViewSession(ProcessAttachingType.XWindowMessages)).InSingletonScope().Named("ViewControllerFirst");
            Bind<IViewSession>().ToMethod(context => new ViewSession(ProcessAttachingType.XWindowMessages)).InSingletonScope().Named("ViewControllerSecond");

            // The client is built once and re-reads its Settings on every call; PosKey is copied
            // from the config on each resolve, so a key saved in the settings dialog reaches the next call.
            Bind<PaymentClient>().ToMethod(context => new PaymentClient(Log.Logger, CreateSettings(PluginContext.ZendeNixConfig))).InSingletonScope();
            Bind<IPaymentClient>().ToMethod(context =>
            {
                var client = PluginContext.Kernel.Get<PaymentClient>();
                client.Settings.PosKey = PluginContext.ZendeNixConfig.PosKey;
                return client;
            });
            Bind<PosClient>().ToMethod(context => new PosClient(Log.Logger, CreateSettings(PluginContext.ZendeNixConfig))).InSingletonScope();
        }

        private static Settings CreateSettings(IZendeNixConfig config)
        {
            return new Settings
            {
                Server = new Uri(config.Server),
                ApiKey = config.ApiKey,
                UserToken = config.UserToken,
                MachineToken = config.MachineToken,
                PayLifetimeInSecond = config.PayLifetimeInSecond,
                PosKey = config.PosKey
            };
        }
    }
}
