using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Plugin.Extension.Extensions;
using Resto.Front.Api;
using Serilog;

namespace Plugin.ZendeNix
{
    /// <summary>
    /// Точка входа в плагин ZendeNix
    /// </summary>
    public sealed class FpsPlugin : IFrontPlugin
    {
        // Подписки и обработчики, освобождаемые в обратном порядке
        private readonly Stack<IDisposable> _subscriptions = new Stack<IDisposable>();

        public FpsPlugin()
        {
            try
            {
                Log.Logger = new LoggerConfiguration()
                    .MinimumLevel.Information()
                    .WriteTo.IikoSink()
                    .CreateLogger();

                Awesome.Iiko.ViewSession.ViewSession.Initialize();

                PluginContext.Initialize();

                Main.Run(_subscriptions);
            }
            catch (Exception exception)
            {
                // Main.Run has logged the failure; what it registered stays on the stack for Dispose.
                Resto.Front.Api.PluginContext.Log.Error(exception.Message, exception);
            }
        }

        /// <summary>
        /// Вызывается при завершении работы плагина
        /// </summary>
        public void Dispose()
        {
            try
            {
                Main.Stop();
            }
            catch (Exception exception)
            {
                Resto.Front.Api.PluginContext.Log.Error(exception.Message, exception);
            }

            // A refused registration pushes null, so nulls are skipped.
            while (_subscriptions.Count > 0)
            {
                try
                {
                    _subscriptions.Pop()?.Dispose();
                }
                catch (InvalidComObjectException exception)
                {
                    Resto.Front.Api.PluginContext.Log.Warn(exception.Message);
                }
                catch (Exception exception)
                {
                    Resto.Front.Api.PluginContext.Log.Error(exception.Message, exception);
                }
            }

            Log.CloseAndFlush();
            Resto.Front.Api.PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
