using System;
using Serilog.Core;
using Serilog.Events;

namespace Plugin.ZendeNix.App.Helpers
{
    /// <summary>
    /// Writes Serilog events to the terminal log: Error (with its exception), Information as Info,
    /// every other level as Warn.
    /// </summary>
    public class IikoSink : ILogEventSink
    {
        private readonly IFormatProvider _formatProvider;

        public IikoSink(IFormatProvider formatProvider)
        {
            _formatProvider = formatProvider;
        }

        public void Emit(LogEvent logEvent)
        {
            var message = logEvent.RenderMessage(_formatProvider);

            if (logEvent.Level == LogEventLevel.Error && logEvent.Exception != null)
                Resto.Front.Api.PluginContext.Log.Error(message, logEvent.Exception);
            else if (logEvent.Level == LogEventLevel.Error)
                Resto.Front.Api.PluginContext.Log.Error(message);
            else if (logEvent.Level == LogEventLevel.Information)
                Resto.Front.Api.PluginContext.Log.Info(message);
            else
                Resto.Front.Api.PluginContext.Log.Warn(message);
        }
    }
}
