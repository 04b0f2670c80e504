/*
 * Registers the plugin's Ninject bindings. Host services from Resto.Front.Api.PluginContext are
 * resolved anew on each request, the cache and view session are singletons, and each config is
 * read through PluginContext.AppCache with a one-minute expiry. Load adds the host bindings, then
 * calls the Click, PayMe and Ixtano helpers, which pair each config with singleton clients built
 * from it.
 */
using System;
using LazyCache;
using Ninject.Modules;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;
using Awesome.Iiko.ViewSession;
using Awesome.Iiko.ViewSession.Enums;
using Clients.Click.Clients;
using Clients.PayMe.Clients;
using Clients.Ixtano.Clients;
using Plugin.Ixtano.App.Helpers.Config;
using Plugin.Ixtano.App.Models;

namespace Plugin.Ixtano.App.DependencyInjection.Modules
{
    public class PluginContextModule : NinjectModule
    {
        public override void Load()
        {
            // As a singleton, every consumer of IAppCache shares this one CachingService.
            this.Bind<IAppCache>().ToMethod(context => new CachingService()).InSingletonScope();
            // With no scope given, the binding is transient, so the lambda runs again on each
            // resolution and returns whatever the host context holds at that moment.
            this.Bind<ILog>().ToMethod(context => Resto.Front.Api.PluginContext.Log);
            // Transient too, so PIN authentication is repeated for every ICredentials resolution.
            this.Bind<ICredentials>().ToMethod(context => Resto.Front.Api.PluginContext.Operations.AuthenticateByPin("<PIN>"));
            this.Bind<IServiceProvider>().ToMethod(context => Resto.Front.Api.PluginContext.Services);
            this.Bind<IOperationService>().ToMethod(context => Resto.Front.Api.PluginContext.Operations);
            this.Bind<INotificationService>().ToMethod(context => Resto.Front.Api.PluginContext.Notifications);
            this.Bind<IPluginIntegrationService>().ToMethod(context => Resto.Front.Api.PluginContext.Integration);
            Kernel.Bind<IViewSession>().ToMethod(context => new ViewSession(ProcessAttachingType.Exe)).InSingletonScope();
            // The absolute expiry is one minute after caching. Resolutions at 0s and 30s get the
            // same object, while one at 65s calls IxtanoPluginConfigHelper.Load again.
            Kernel.Bind<Plugin.Ixtano.App.Interfaces.IIxtanoPluginConfig>().ToMethod(context => PluginContext.AppCache.GetOrAdd("IxtanoPluginConfig", IxtanoPluginConfigHelper.Load, DateTimeOffset.Now.AddMinutes(1)));
            ClickServicesLoad();
            PayMeServicesLoad();
            IxtanoServicesLoad();
        }

        private void ClickServicesLoad()
        {
            Kernel.Bind<Clients.Click.Interfaces.IClickConfig>().ToMethod(context => PluginContext.AppCache.GetOrAdd("ClickConfig", ClickConfigHelper.Load, DateTimeOffset.Now.AddMinutes(1)));
            // The singleton keeps the ClickConfig it received on first build, so later cache
            // reloads never reach it.
            Kernel.Bind<Clients.Click.Interfaces.IMerchantClient>().ToMethod(context => new MerchantClient(PluginContext.ClickConfig, Serilog.Log.Logger, PluginContext.AppCache)).InSingletonScope();
        }

        private void PayMeServicesLoad()
        {
            Kernel.Bind<Clients.PayMe.Interfaces.IPayMeConfig>().ToMethod(context => PluginContext.AppCache.GetOrAdd("PayMeConfig", PayMeConfigHelper.Load, DateTimeOffset.Now.AddMinutes(1)));
            // Like the Click client, this keeps its first PayMe config.
            Kernel.Bind<Clients.PayMe.Interfaces.IReceiptClient>().ToMethod(context => new ReceiptClient(PluginContext.PayMeConfig, Serilog.Log.Logger, PluginContext.AppCache)).InSingletonScope();
        }

        private void IxtanoServicesLoad()
        {
            Kernel.Bind<Clients.Ixtano.Interfaces.IIxtanoConfig>().ToMethod(context =>PluginContext.AppCache.GetOrAdd("IxtanoConfig", IxtanoConfigHelper.Load, DateTimeOffset.Now.AddMinutes(1)));
            // Both Ixtano clients get their configuration the same way, and each keeps what it
            // got when first built.
            Kernel.Bind<Clients.Ixtano.Interfaces.IMenuItemsClient>().ToMethod(context => new MenuItemsClient(PluginContext.IxtanoConfig, Serilog.Log.Logger, PluginContext.AppCache)).InSingletonScope();
            Kernel.Bind<Clients.Ixtano.Interfaces.IOrganizationClient>().ToMethod(context => new OrganizationClient(PluginContext.IxtanoConfig, Serilog.Log.Logger, PluginContext.AppCache)).InSingletonScope();
        }
    }
}
