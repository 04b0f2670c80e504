/*
 * Registers one Serilog ILogger as a singleton, built on its first resolve, that writes events
 * both to Sentry and to the iiko plugin log through IikoSink. Every event carries the project,
 * source and release properties from Consts. Sentry events also get terminal and restaurant tags,
 * which are read from PluginContext.Operations when the logger is built and stay fixed for the
 * logger's lifetime.
 */
using Autofac;
using Plugin.Extension.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Data.Organization;
using Serilog;
using Serilog.Core;

namespace Plugin.Extension.Contexts
{
    public static class LoggerContext
    {
        public static void AddLogger(this ContainerBuilder builder)
        {
            builder
                .Register(context => BuildLogger())
                .As<ILogger>()
                .SingleInstance();
        }
        
        private static Logger BuildLogger() =>
            new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", Consts.ProjectName)
                .Enrich.WithProperty("SourceName", Consts.SourceName)
                .Enrich.WithProperty("ReleaseVersion", Consts.ReleaseVersion)
                .Enrich.WithProperty("ReleaseType", Consts.ReleaseType)
                .WriteTo.Sentry(options =>
                {
                    options.Dsn = Consts.SentryDsn;
                    options.SendDefaultPii = true;
                    options.StackTraceMode = Sentry.StackTraceMode.Enhanced;
                    options.MaxBreadcrumbs = 300;
                    options.Environment = Consts.ReleaseType;
                    options.Release = Consts.ReleaseVersion;
                    // Every level is kept as a breadcrumb, up to 300 of them, but only Warning and
                    // above is sent to Sentry as an event; for example, an Information entry shows
                    // up only as context attached to a later Warning or Error.
                    options.MinimumBreadcrumbLevel = Serilog.Events.LogEventLevel.Verbose;
                    options.MinimumEventLevel = Serilog.Events.LogEventLevel.Warning;
                    options.DefaultTags.Add("ProjectName", Consts.ProjectName);
                    options.DefaultTags.Add("SourceName", Consts.SourceName);
                    options.DefaultTags.Add("ReleaseVersion", Consts.ReleaseVersion);
                    options.DefaultTags.Add("ReleaseType", Consts.ReleaseType);
                    AddIikoTags(options);
                })
                .WriteTo.IikoSink()
                .CreateLogger();

        private static void AddIikoTags(Sentry.Serilog.SentrySerilogOptions options)
        {
            // Calls the host API, so the first ILogger resolve must happen after the plugin
            // context is available.
            ITerminal terminal = PluginContext.Operations.GetHostTerminal();
            options.DefaultTags.Add("TerminalId", terminal.Id.ToString());
            options.DefaultTags.Add("TerminalName", terminal.Name);
            var restaurant = PluginContext.Operations.GetHostRestaurant();
            options.DefaultTags.Add("RestaurantName", restaurant.Name);
            options.DefaultTags.Add("DepartmentCode", restaurant.DepartmentCode);
        }
    }
}
