/*
 * Static access point for the plugin's services. One NinjectController, built from
 * PluginContextModule, owns the kernel. Each property calls Kernel.Get on every read, so whether
 * callers share one instance or get new ones depends on the module's bindings, not on this class.
 * Main.Run reads Credentials first and aborts startup when it is null.
 */
using System;
using Awesome.Iiko.ViewSession;
using Clients.Click.Interfaces;
using Clients.Ixtano.Interfaces;
using Clients.PayMe.Interfaces;
using LazyCache;
using Ninject;
using Plugin.Ixtano.App.DependencyInjection.Modules;
using Plugin.Ixtano.App.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;

namespace Plugin.Ixtano
{
    /// <summary>
    /// Контекст плагина: всё разрешается через ядро Ninject при каждом обращении.
    /// </summary>
    public static class PluginContext
    {
        /// <summary>
        /// Created by the static initializer. If loading the module throws, every later access to
        /// PluginContext throws TypeInitializationException.
        /// </summary>
        internal static readonly NinjectController Controller = new(new PluginContextModule());

        public static IKernel Kernel => Controller.Kernel;
        public static IAppCache AppCache => Kernel.Get<IAppCache>();
        /// <summary>
        /// Main.Run treats a null result as no authenticated user and throws
        /// AuthenticationException.
        /// </summary>
        public static ICredentials Credentials => Kernel.Get<ICredentials>();
        public static IServiceProvider Services => Kernel.Get<IServiceProvider>();
        public static IOperationService Operations => Kernel.Get<IOperationService>();
        public static INotificationService Notifications => Kernel.Get<INotificationService>();
        public static IPluginIntegrationService Integration => Kernel.Get<IPluginIntegrationService>();
        public static IViewSession ViewSession => Kernel.Get<IViewSession>();
        public static IIxtanoPluginConfig IxtanoPluginConfig => Kernel.Get<IIxtanoPluginConfig>();
        public static IClickConfig ClickConfig => Kernel.Get<IClickConfig>();
        public static IPayMeConfig PayMeConfig => Kernel.Get<IPayMeConfig>();
        public static IIxtanoConfig IxtanoConfig => Kernel.Get<IIxtanoConfig>();
        public static IMerchantClient MerchantClient => Kernel.Get<IMerchantClient>();
        public static IReceiptClient ReceiptClient => Kernel.Get<IReceiptClient>();
        public static IMenuItemsClient MenuItemsClient => Kernel.Get<IMenuItemsClient>();
        public static IOrganizationClient OrganizationClient => Kernel.Get<IOrganizationClient>();
    }
}
