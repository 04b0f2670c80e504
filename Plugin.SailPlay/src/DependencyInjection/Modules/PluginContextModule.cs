/*
 * Registers the plug-in's services in Ninject: a shared cache, the Front API objects, a view
 * session, configurations, and the SailPlay, MTS Premium and delivery HTTP clients. Every binding
 * is a factory, so nothing is built until first resolved. The clients read their configuration
 * through PluginContext, which ties them to the config bindings here. Singleton bindings live as
 * long as the kernel.
 */
using Awesome.Iiko.ViewSession;
using Awesome.Iiko.ViewSession.Enums;
using Clients.BraveNia.Clients;
using Clients.BraveNia.Interfaces;
using Clients.BraveNia.Models;
using Clients.MtsPremium.Clients;
using Clients.MtsPremium.Interfaces;
using Clients.MtsPremium.Models;
using Clients.SailPlay.Clients;
using Clients.SailPlay.Interfaces;
using LazyCache;
using Ninject.Modules;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Helpers.Config;
using Plugin.SailPlay.App.Interfaces;
using Plugin.SailPlay.App.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;
using Serilog;
using System;
using System.Reactive.Linq;

namespace Plugin.SailPlay.App.DependencyInjection.Modules
{
    /// <summary>
    /// Сервисный модуль
    /// </summary>
    public class PluginContextModule : NinjectModule
    {
        /// <inheritdoc/>
        public override void Load()
        {
            Bind<IAppCache>().ToMethod(context => new CachingService()).InSingletonScope();

            // These bindings have no scope, so each resolve reads the matching PluginContext
            // property again.
            Bind<ILog>().ToMethod(context => Resto.Front.Api.PluginContext.Log);
            // Each resolve of ICredentials performs a fresh authentication with the constant PIN.
            Bind<ICredentials>().ToMethod(context => Resto.Front.Api.PluginContext.Operations.AuthenticateByPin(Consts.IikoUserPin));
            Bind<IServiceProvider>().ToMethod(context => Resto.Front.Api.PluginContext.Services);
            Bind<IOperationService>().ToMethod(context => Resto.Front.Api.PluginContext.Operations);
            Bind<INotificationService>().ToMethod(context => Resto.Front.Api.PluginContext.Notifications);
            Bind<IPluginIntegrationService>().ToMethod(context => Resto.Front.Api.PluginContext.Integration);

            // One view session is shared for the kernel's lifetime.
            Kernel.Bind<IViewSession>().ToMethod(context => new ViewSession(ProcessAttachingType.XWindowMessages)).InSingletonScope();

            // These calls only register factories, so their order does not decide which config a
            // client gets; that is settled when the client is resolved.
            SailPlayClientsLoad();
            MtsClientsLoad();
            BraveNiaConfigAndClientsLoad();
        }


        private void SailPlayClientsLoad()
        {
            // This is built once per kernel, so edits to the settings files are not seen until the
            // kernel is recreated.
            Kernel.Bind<IPluginConfig>().ToMethod(context =>
            {
                // The configuration is read from the plug-in's settings files, once on first resolve.
                PluginConfig pluginConfig = PluginConfigHelper.Load();

                try
                {
                    // Any UI culture other than ru-RU, for example en-US, forces MTS Premium off
                    // in the returned config, whatever the file says.
                    if (CultureHelper.GetUICultureKey() != "ru-RU")
                    {
                        pluginConfig.EnabledMtsPremium = false;
                    }
                }
                catch (Exception ex)
                {
                    // If the culture lookup throws, the error is logged and the config is returned
                    // as loaded, with the MTS flag untouched.
                    Log.Error(ex, ex.Message);
                }

                return pluginConfig;
            }).InSingletonScope();

            // Each SailPlay client is created once, on its first resolve, from the settings
            // PluginContext.Config yields at that moment.
            Kernel.Bind<IUserClient>().ToMethod(context => new UserClient(PluginContext.Config.ToSailPlayConfig())).InSingletonScope();
            Kernel.Bind<ISenderClient>().ToMethod(context => new SenderClient(PluginContext.Config.ToSailPlayConfig())).InSingletonScope();
            Kernel.Bind<IPurchaseClient>().ToMethod(context => new PurchaseClient(PluginContext.Config.ToSailPlayConfig())).InSingletonScope();
            Kernel.Bind<IPromocodeClient>().ToMethod(context => new PromocodeClient(PluginContext.Config.ToSailPlayConfig())).InSingletonScope();
        }


        private void MtsClientsLoad()
        {
            // The MTS config is read from its settings file on first resolve (the configurator saves
            // it there), and every resolve returns that same instance.
            Kernel.Bind<IMtsConfig>().ToMethod(context => MtsConfigHelper.Load()).InSingletonScope();
            // The premium client is likewise created once and receives the MTS config and cache
            // resolved at that time.
            Kernel.Bind<IPremiumClient>().ToMethod(context => new PremiumClient(PluginContext.MtsConfig, PluginContext.AppCache)).InSingletonScope();
        }


        private void BraveNiaConfigAndClientsLoad()
        {
            // Without a singleton scope the Norvimex config is loaded again on each resolve, but the
            // delivery client below keeps the one it got first.
            Kernel.Bind<INorvimexClientConfig>().ToMethod(context => NorvimexClientConfigLoader.Load());

            Bind<IDeliveryClient>().ToMethod(context => new DeliveryClient(PluginContext.NorvimexClientConfig)).InSingletonScope();
        }
    }
}
