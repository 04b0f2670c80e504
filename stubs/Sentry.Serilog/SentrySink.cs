// Stand-in for the Sentry.Serilog package (not served by a registry here): WriteTo.Sentry(options)
// and a Serilog sink that hands log events and breadcrumbs to the served Sentry SDK.
using System;
using System.Linq;
using global::Serilog.Configuration;
using global::Serilog.Core;
using global::Serilog.Events;

namespace Sentry.Serilog
{
    /// <summary>Sentry SDK options plus the Serilog levels from which events and breadcrumbs are sent.</summary>
    public class SentrySerilogOptions : SentryOptions
    {
        public LogEventLevel MinimumEventLevel { get; set; } = LogEventLevel.Error;
        public LogEventLevel MinimumBreadcrumbLevel { get; set; } = LogEventLevel.Information;
    }

    /// <summary>
    /// Initialises the Sentry SDK once with its options (when a DSN is set); each log event at or
    /// above MinimumEventLevel is captured as a Sentry event, and each at or above
    /// MinimumBreadcrumbLevel is added as a breadcrumb. Disposing the sink closes the SDK it opened.
    /// </summary>
    public sealed class SentrySink : ILogEventSink, IDisposable
    {
        private readonly SentrySerilogOptions _options;
        private readonly IDisposable _sdk;

        public SentrySink(SentrySerilogOptions options)
        {
            _options = options;
            if (!string.IsNullOrWhiteSpace(options.Dsn))
            {
                _sdk = SentrySdk.Init(options);
            }
        }

        public void Emit(LogEvent logEvent)
        {
            var message = logEvent.RenderMessage();
            var category = logEvent.Properties.TryGetValue("SourceContext", out var source)
                ? (source as ScalarValue)?.Value?.ToString()
                : null;

            if (logEvent.Level >= _options.MinimumEventLevel)
            {
                var sentryEvent = new SentryEvent(logEvent.Exception)
                {
                    Logger = category,
                    Level = ToSentryLevel(logEvent.Level),
                    Message = new SentryMessage { Message = logEvent.MessageTemplate.Text, Formatted = message },
                };
                foreach (var property in logEvent.Properties)
                {
                    sentryEvent.SetExtra(property.Key, (property.Value as ScalarValue)?.Value ?? property.Value.ToString());
                }
                SentrySdk.CaptureEvent(sentryEvent);
            }

            if (logEvent.Level >= _options.MinimumBreadcrumbLevel)
            {
                SentrySdk.AddBreadcrumb(
                    logEvent.Exception == null ? message : $"{message} {logEvent.Exception.Message}",
                    category,
                    level: ToBreadcrumbLevel(logEvent.Level));
            }
        }

        private static SentryLevel ToSentryLevel(LogEventLevel level) => level switch
        {
            LogEventLevel.Fatal => SentryLevel.Fatal,
            LogEventLevel.Error => SentryLevel.Error,
            LogEventLevel.Warning => SentryLevel.Warning,
            LogEventLevel.Information => SentryLevel.Info,
            _ => SentryLevel.Debug,
        };

        private static BreadcrumbLevel ToBreadcrumbLevel(LogEventLevel level) => level switch
        {
            LogEventLevel.Fatal => BreadcrumbLevel.Fatal,
            LogEventLevel.Error => BreadcrumbLevel.Error,
            LogEventLevel.Warning => BreadcrumbLevel.Warning,
            LogEventLevel.Information => BreadcrumbLevel.Info,
            _ => BreadcrumbLevel.Debug,
        };

        public void Dispose()
        {
            _sdk?.Dispose();
        }
    }
}

namespace Serilog
{
    using Sentry.Serilog;

    public static class SentrySinkExtensions
    {
        /// <summary>Writes log events to Sentry with the options the action sets.</summary>
        public static LoggerConfiguration Sentry(this LoggerSinkConfiguration loggerConfiguration, Action<SentrySerilogOptions> configure)
        {
            var options = new SentrySerilogOptions();
            configure?.Invoke(options);
            return loggerConfiguration.Sink(new SentrySink(options));
        }
    }
}
