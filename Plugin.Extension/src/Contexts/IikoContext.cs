/*
 * Extension methods that fill an Autofac ContainerBuilder with iiko front API services and with
 * every IPaymentProcessor type in an assembly, the latter as single instances that
 * IikoRegistrations later looks up. Service registrations are lambdas that read PluginContext each
 * time they are resolved. ICredentials resolves ILogger on failure, so AddLogger must be called on
 * the same builder.
 */
using System;
using System.Linq;
using System.Reflection;
using Autofac;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;
using Serilog;

namespace Plugin.Extension.Contexts
{
    public static class IikoContext
    {
        /// <summary>
        /// Регистрация автоматически (на основе рефлексии)
        /// </summary>
        public static void AddPaymentProcessors(this ContainerBuilder builder, Assembly assembly) =>
            builder.RegisterAssemblyTypes(assembly)
                .Where(type => typeof(IPaymentProcessor).IsAssignableFrom(type))
                .SingleInstance();

        /// <summary>
        /// Регистрация вручную
        /// </summary>
        public static void AddIiko(this ContainerBuilder builder)
        {
            // No lifetime is set, so each resolve reads the current PluginContext value instead of
            // caching the first one.
            builder
                .Register(context => PluginContext.Log)
                .As<ILog>();

            builder
                .Register(context => PluginContext.Services)
                .As<IServiceProvider>();

            builder
                .Register(context => PluginContext.Licensing)
                .As<ILicensingService>();

            builder
                .Register(context => PluginContext.Operations)
                .As<IOperationService>();

            builder
                .Register(context => PluginContext.Integration)
                .As<IPluginIntegrationService>();

            builder
                .Register(context => PluginContext.Notifications)
                .As<INotificationService>();

            builder
                .Register(context =>
                {
                    try
                    {
                        // Runs on every resolve of ICredentials, because this registration is not
                        // a singleton either.
                        return PluginContext.Operations.AuthenticateByPin(Consts.IikoUserPin);
                    }
                    catch (Exception e)
                    {
                        // The error goes to the Serilog logger and null is returned instead of
                        // rethrowing.
                        context.Resolve<ILogger>().Error(e, "Не найден пользователь с указанным пином.");
                        return null;
                    }
                })
                .As<ICredentials>();
        }
    }
}
