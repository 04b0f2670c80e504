using System;
using System.Runtime.InteropServices;
using Autofac;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Serilog;

namespace Plugin
{
    /// <summary>
    /// Точка входа в плагин.
    /// </summary>
    [PluginLicenseModuleId(21016318)]
    public sealed class EntryPoint : IFrontPlugin
    {
        // Главный контейнер
        private readonly IContainer _container;

        /// <summary>
        /// Создание нового экземпляра <see cref="EntryPoint"/>.
        /// </summary>
        public EntryPoint()
        {
            try
            {
                Awesome.Iiko.ViewSession.ViewSession.Initialize();

                // Начало конфигурации зависимостей

                // Создание общего контейнера
                var builder = new ContainerBuilder();

                // Добавление логгера
                Extension.Contexts.LoggerContext.AddLogger(builder);

                // Добавление IIko
                Extension.Contexts.IikoContext.AddIiko(builder);

                // Окончательное добавление сервисов
                Test.Main.Configuration(builder);

                // Сборка контейнера
                _container = builder.Build();

                // Установка резолвера для разметки XAML
                Extension.MarkupExtensions.DISource.Resolver = type => _container.Resolve(type);

                // Сохранение контейнера для последующего использования в любом месте приложения в пределах той же App Domain
                Test.PluginContext.Container = _container;

                // Конец конфигурации зависимостей

                Test.Main.Run(_container);

                Log.Warning("Start project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}", Extension.Consts.ProjectName, Extension.Consts.ReleaseVersion,
                     Extension.Consts.ReleaseType);
            }
            catch (Exception exception)
            {
                // Exceptions are swallowed so that the host still gets a plugin instance, possibly
                // without a container.
                PluginContext.Log.Error(exception.Message, exception);
            }
        }


        /// <summary>
        /// Вызывается при завершении работы Plugin
        /// </summary>
        public void Dispose()
        {
            try
            {
                // The module is stopped before the container is disposed, because Stop receives
                // the container and needs its services still alive.
                Test.Main.Stop(_container);
            }
            catch (InvalidComObjectException exception)
            {
                // At shutdown, COM objects behind the POS API may already be released, so this is
                // logged only as a warning.
                PluginContext.Log.Warn(exception.Message);
            }
            catch (Exception exception)
            {
                PluginContext.Log.Error(exception.Message, exception);
            }

            // This runs even if stopping failed. If the constructor threw before the build,
            // _container is null, and the general catch logs the resulting exception.
            try
            {
                _container.Dispose();
            }
            catch (InvalidComObjectException exception)
            {
                PluginContext.Log.Warn(exception.Message);
            }
            catch (Exception exception)
            {
                PluginContext.Log.Error(exception.Message, exception);
            }

            // Flushing comes last so that messages logged while stopping are written out.
            Log.CloseAndFlush();
            // This goes through PluginContext.Log because the static Serilog logger has just been
            // closed.
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
