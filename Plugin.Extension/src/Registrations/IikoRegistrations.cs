/*
 * Once the container is built, finds the registrations whose concrete type implements
 * IPaymentProcessor, resolves each one and registers it with the iiko front API. All processors
 * are resolved before any is registered, so a resolve failure ends the call.
 */
using System;
using System.Linq;
using Autofac;
using Resto.Front.Api;
using Resto.Front.Api.Exceptions;
using Serilog;

namespace Plugin.Extension.Registrations
{
    public static class IikoRegistrations
    {
        /// <summary>
        /// Регистрация автоматически (на основе найденных типов)
        /// </summary>
        public static void RegisterPaymentSystems(this IContainer container) =>
            container.ComponentRegistry.Registrations
                .Where(r => typeof(IPaymentProcessor).IsAssignableFrom(r.Activator.LimitType))
                .Select(r => r.Activator.LimitType)
                .Select(t => container.Resolve(t) as IPaymentProcessor)
                .ToList()
                .ForEach(processor =>
                {
                    var logger = container.Resolve<ILogger>();
                    try
                    {
                        PluginContext.Operations.RegisterPaymentSystem(processor, false);
                        logger.Information("{PaymentProcessor} was registered.", processor);
                    }
                    catch (LicenseRestrictionException e)
                    {
                        // A licence restriction is logged at Information, so it reaches the iiko
                        // log as Info and is not sent to Sentry as an event. Any other exception
                        // is logged as Error, using its message as the template.
                        logger.Information(e, "{PaymentProcessor} wasn't registered.", processor);
                    }
                    catch (Exception exception)
                    {
                        logger.Error(exception, exception.Message);
                    }
                });
    }
}
