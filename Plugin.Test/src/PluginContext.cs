using Autofac;
using Awesome.Iiko.Pos;
using Awesome.Iiko.ViewSession;
using Plugin.Test.App.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;

namespace Plugin.Test
{
    /// <summary>
    /// Доступ к сервисам плагина из любого места в пределах той же App Domain.
    /// Every property resolves from the container on each read, so Credentials logs in by PIN each time.
    /// </summary>
    public static class PluginContext
    {
        /// <summary>
        /// Set by the entry point once the container is built.
        /// </summary>
        public static IContainer Container { get; set; }

        public static IOperationService Operations => Container.Resolve<IOperationService>();
        public static INotificationService Notifications => Container.Resolve<INotificationService>();
        public static IPluginIntegrationService Integration => Container.Resolve<IPluginIntegrationService>();
        public static ICredentials Credentials => Container.Resolve<ICredentials>();
        public static IViewSession ViewSession => Container.Resolve<IViewSession>();
        public static IikoPosClient PaymentPosClient => Container.Resolve<IikoPosClient>();
        public static IConfig Config => Container.Resolve<IConfig>();
    }
}
