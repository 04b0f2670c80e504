/*
 * Controls the plugin's lifetime. The constructor runs Main.Run, which pushes registrations onto
 * the stack. Dispose pops and disposes them in reverse order, then calls Main.Stop and closes
 * Serilog. Failures during startup, in each disposal and in Stop are logged to the terminal log
 * instead of being thrown.
 */
using System;
using System.Collections.Generic;
using Resto.Front.Api;
using Serilog;

namespace Plugin.Ixtano
{
    /// <summary>
    /// Точка входа в плагин.
    /// </summary>
    public sealed class IxtanoPlugin : IFrontPlugin
    {
        private readonly Stack<IDisposable> _subscriptions = new();

        public IxtanoPlugin()
        {
            try
            {
                // If Run throws partway, the stack keeps what was already pushed, and Dispose
                // still releases it.
                Main.Run(_subscriptions);
            }
            catch (Exception exception)
            {
                Resto.Front.Api.PluginContext.Log.Error(exception.Message, exception);
            }
        }

        /// <summary>
        /// Вызывается при завершении работы плагина.
        /// </summary>
        public void Dispose()
        {
            // Register() отдаёт null, если регистрация не удалась, такие элементы пропускаются.
            while (_subscriptions.Count > 0)
            {
                try
                {
                    // Pop comes before Dispose, so an entry that throws is already removed and the
                    // loop still ends.
                    _subscriptions.Pop()?.Dispose();
                }
                catch (Exception exception)
                {
                    Resto.Front.Api.PluginContext.Log.Error(exception.Message, exception);
                }
            }

            try
            {
                Main.Stop();
            }
            catch (Exception exception)
            {
                Resto.Front.Api.PluginContext.Log.Error(exception.Message, exception);
            }

            // Closed after Main.Stop so that its message is written. The line after uses the
            // terminal log because Serilog is closed by then.
            Log.CloseAndFlush();
            Resto.Front.Api.PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
