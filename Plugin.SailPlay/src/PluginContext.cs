/*
 * Exposes a static service locator over a Ninject kernel. A controller built from
 * PluginContextModule owns the kernel, and each property asks that kernel for its interface on
 * every read, so results follow whatever the current bindings give. SetModule and ResetModule pass
 * through to the controller to change the loaded module. Main.Run reads Credentials, Operations
 * and Config from here, and the payment processors register through Operations.
 */
using LazyCache;
using Ninject;
using Ninject.Modules;
using Plugin.SailPlay.App.DependencyInjection.Controllers;
using Plugin.SailPlay.App.DependencyInjection.Modules;
using Plugin.SailPlay.App.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Extensions;
using System;
using Awesome.Iiko.ViewSession;
using Clients.BraveNia.Interfaces;
using Clients.BraveNia.Models;
using Clients.MtsPremium.Interfaces;
using Clients.SailPlay.Interfaces;
using Ninject.Activation;
using Ninject.Infrastructure;
using Ninject.Planning.Bindings;
using Ninject.Planning.Bindings.Resolvers;

namespace Plugin.SailPlay
{
    public static class PluginContext
    {
        /// <summary>
        /// Built during static initialization of PluginContext and shared by every member below.
        /// </summary>
        private static readonly NinjectController Controller = new(
            new PluginContextModule()
        );

        /// <summary>
        /// Every property below calls Kernel.Get on each read and none caches the resolved object,
        /// so whether callers share an instance depends on the binding scope.
        /// </summary>
        public static IKernel Kernel => Controller.Kernel;
        public static ILog IikoLogger => Kernel.Get<ILog>();
        public static IAppCache AppCache => Kernel.Get<IAppCache>();
        /// <summary>
        /// Main.Run checks this for null before registering anything.
        /// </summary>
        public static ICredentials Credentials => Kernel.Get<ICredentials>();
        public static IServiceProvider Services => Kernel.Get<IServiceProvider>();
        public static ILicensingService Licensing => Kernel.Get<ILicensingService>();
        public static IOperationService Operations => Kernel.Get<IOperationService>();
        public static INotificationService Notifications => Kernel.Get<INotificationService>();
        public static IPluginIntegrationService Integration => Kernel.Get<IPluginIntegrationService>();
        public static IViewSession ViewSession => Kernel.Get<IViewSession>();
        public static IUserClient UserClient => Kernel.Get<IUserClient>();
        public static ISenderClient SenderClient => Kernel.Get<ISenderClient>();
        public static IPurchaseClient PurchaseClient => Kernel.Get<IPurchaseClient>();
        public static IPromocodeClient PromocodeClient => Kernel.Get<IPromocodeClient>();
        public static IDeliveryClient DeliveryClient => Kernel.Get<IDeliveryClient>();
        public static IPremiumClient PremiumClient => Kernel.Get<IPremiumClient>();
        public static IPluginConfig Config => Kernel.Get<IPluginConfig>();
        public static IMtsConfig MtsConfig => Kernel.Get<IMtsConfig>();
        public static INorvimexClientConfig NorvimexClientConfig => Kernel.Get<INorvimexClientConfig>();

        public static void ResetModule()
        {
            Controller.ResetModule();
        }

        /// <summary>
        /// Passes the module to the shared controller; every property keeps resolving through that
        /// same controller afterwards.
        /// </summary>
        public static void SetModule(NinjectModule module)
        {
            Controller.SetModule(module);
        }

        public static void Initialize()
        {
        }
    }
}
