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
        /// <summary>
        /// One logger instance is shared by all consumers; it is built on first resolve, which also
        /// reads the host terminal.
        /// </summary>
        public static void AddLogger(this ContainerBuilder builder)
        {
            builder
                .Register(context => ConfigurationLogger())
                .As<ILogger>()
                .SingleInstance();
        }
        
        /// <summary>
        /// Events from Warning upward become Sentry events; all levels are kept as breadcrumbs, up
        /// to 300, and every level also goes to the terminal log.
        /// </summary>
        private static Logger ConfigurationLogger() =>
            new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", Consts.ProjectName)
                .Enrich.WithProperty("SourceName", Consts.SourceName)
                .Enrich.WithProperty("ReleaseVersion", Consts.ReleaseVersion)
                .Enrich.WithProperty("ReleaseType", Consts.ReleaseType)
                .WriteTo.Sentry(item =>
                {
                    item.Dsn = Consts.SentryDsn;
                    // Personal data is included in what is sent to Sentry.
                    item.SendDefaultPii = true;
                    item.StackTraceMode = Sentry.StackTraceMode.Enhanced;
                    item.MaxBreadcrumbs = 300;
                    item.Environment = Consts.ReleaseType;
                    item.Release = Consts.ReleaseVersion;
                    item.MinimumBreadcrumbLevel = Serilog.Events.LogEventLevel.Verbose;
                    item.MinimumEventLevel = Serilog.Events.LogEventLevel.Warning;
                    item.DefaultTags.Add("ProjectName", Consts.ProjectName);
                    item.DefaultTags.Add("SourceName", Consts.SourceName);
                    item.DefaultTags.Add("ReleaseVersion", Consts.ReleaseVersion);
                    item.DefaultTags.Add("ReleaseType", Consts.ReleaseType);
                    AddIikoTags(item);
                })
                .WriteTo.IikoSink()
                .CreateLogger();

        /// <summary>
        /// Calls the terminal API, so building the logger fails if PluginContext.Operations is not
        /// yet usable; DefaultTags.Add throws on a duplicate key.
        /// </summary>
        private static void AddIikoTags(Sentry.Serilog.SentrySerilogOptions item)
        {
            ITerminal terminal = PluginContext.Operations.GetHostTerminal();
            item.DefaultTags.Add("TerminalId", terminal.Id.ToString());
            item.DefaultTags.Add("TerminalName", terminal.Name);
            var restaurant = PluginContext.Operations.GetHostRestaurant();
            item.DefaultTags.Add("RestaurantName", restaurant.Name);
            item.DefaultTags.Add("DepartmentCode", restaurant.DepartmentCode);
        }
    }
}
