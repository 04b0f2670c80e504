/*
 * Static access point for plugin services. One Ninject controller, built with PluginContextModule,
 * backs every property. Each property asks the kernel again on every read and keeps no copy.
 * Whether repeated reads return the same instance depends on the module's bindings. SetModule and
 * ResetModule pass straight through to that controller.
 */
using System;
using System.Windows;
using Awesome.Iiko.ViewSession.Helpers;
using Clients.ZendeNix.Payment;
using Clients.ZendeNix.Pos;
using Resto.Front.Api;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Security;
using Newtonsoft.Json;
using Plugin.ZendeNix.App.DependencyInjection.Controllers;
using Plugin.ZendeNix.App.DependencyInjection.Modules;
using Plugin.ZendeNix.App.Enums;
using Plugin.ZendeNix.App.Extensions;
using Plugin.ZendeNix.App.Helpers;
using Plugin.ZendeNix.App.Models;
using Ninject;
using Ninject.Modules;
using Serilog;
using Plugin.ZendeNix.App.Wpf.Views;
using Awesome.Iiko.ViewSession;

namespace Plugin.ZendeNix
{
    public static class PluginContext
    {
        /// <summary>
        /// The controller is created once, when the class's static fields are initialised, and is
        /// shared by all properties.
        /// </summary>
        private static readonly NinjectController Controller = new NinjectController(new PluginContextModule());
        public static IKernel Kernel => Controller.Kernel;
        public static ILog IikoLogger => Kernel.Get<ILog>();
        public static ICredentials Credentials => Kernel.Get<ICredentials>();
        public static IServiceProvider Services => Kernel.Get<IServiceProvider>();
        public static ILicensingService Licensing => Kernel.Get<ILicensingService>();
        public static IOperationService Operations => Kernel.Get<IOperationService>();
        public static INotificationService Notifications => Kernel.Get<INotificationService>();
        public static IPluginIntegrationService Integration => Kernel.Get<IPluginIntegrationService>();
        public static IPluginConfig PluginConfig => Kernel.Get<IPluginConfig>();
        public static IZendeNixConfig ZendeNixConfig => Kernel.Get<IZendeNixConfig>();
        /// <summary>
        /// The two view sessions are told apart only by binding name. The payment processor uses
        /// the second one for a non-primary screen.
        /// </summary>
        public static IViewSession ViewController => Kernel.Get<IViewSession>("ViewControllerFirst");
        public static IViewSession ViewControllerSecond => Kernel.Get<IViewSession>("ViewControllerSecond");
        public static IPaymentClient PaymentClient => Kernel.Get<IPaymentClient>();
        public static PosClient PosClient => Kernel.Get<PosClient>();
        public static void Initialize()
        {
        }
        public static void ResetModule()
        {
            Controller.ResetModule();
        }
        /// <summary>
        /// The change reaches every property at once, since none of them caches its result.
        /// </summary>
        public static void SetModule(NinjectModule module)
        {
            Controller.SetModule(module);
        }
    }
}
