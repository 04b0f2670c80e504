/*
 * Starts and stops the SailPlay plugin. The constructor configures Serilog, initializes
 * PluginContext and runs Main with the assembly's name, build configuration and version. Dispose
 * calls Main.Stop, then pops and disposes every stack entry. Startup failures are only logged, so
 * the terminal still receives a plugin object.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using Plugin.Extension.Extensions;
using Resto.Front.Api;
using Serilog;

namespace Plugin.SailPlay
{
    /// <summary>
    /// Точка входа в плагин SailPlay: the class the terminal creates.
    /// </summary>
    public sealed class EntryPoint : IFrontPlugin
    {
        // Подписки и регистрации, освобождаются в обратном порядке
        private readonly Stack<IDisposable> _stack = new Stack<IDisposable>();

        public EntryPoint()
        {
            try
            {
                // The logger is configured first, so failures in the later steps reach Log.Error
                // in the catch.
                Log.Logger = new LoggerConfiguration()
                    .WriteTo.IikoSink()
                    .CreateLogger();

                PluginContext.Initialize();

                var assembly = Assembly.GetExecutingAssembly();
                // The configuration argument is null when the assembly has no
                // AssemblyConfigurationAttribute.
                Main.Run(_stack,
                    assembly.GetName().Name,
                    assembly.GetCustomAttribute<AssemblyConfigurationAttribute>()?.Configuration,
                    assembly.GetName().Version.ToString());
            }
            catch (Exception exception)
            {
                Log.Error(exception, exception.Message);
            }
        }

        public void Dispose()
        {
            try
            {
                Main.Stop();

                while (_stack.Count > 0)
                {
                    // Register() pushes null when the terminal refuses a registration.
                    _stack.Pop()?.Dispose();
                }
            }
            catch (InvalidComObjectException exception)
            {
                // Raised when a COM object's runtime wrapper is already detached. It is logged as
                // a warning, not an error.
                Resto.Front.Api.PluginContext.Log.Warn(exception.Message);
            }
            catch (Exception exception)
            {
                Resto.Front.Api.PluginContext.Log.Error(exception.Message, exception);
            }

            // Placed outside the try, so the log is flushed even when stopping or disposing
            // throws.
            Log.CloseAndFlush();
        }
    }
}
