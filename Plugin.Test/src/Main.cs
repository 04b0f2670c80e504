using System;
using System.Collections.Generic;
using Autofac;
using Awesome.Iiko.Pos;
using Awesome.Iiko.ViewSession;
using Awesome.Iiko.ViewSession.Enums;
using Plugin.Extension.Contexts;
using Plugin.Extension.Registrations;
using Plugin.Test.App.Extensions;
using Plugin.Test.App.Helpers;
using Plugin.Test.App.Models;
using Plugin.Test.App.Workers;
using Plugin.Test.TestCases.Examples;
using Resto.Front.Api;
using Serilog;

namespace Plugin.Test
{
    /// <summary>
    /// Входная точка в плагин: конфигурация контейнера, запуск и остановка.
    /// </summary>
    public static class Main
    {
        // Kept for Stop, which disposes it even when Run threw part-way.
        private static Stack<IDisposable> _subscriptions;

        /// <summary>
        /// Окончательное добавление сервисов (логгер и iiko уже добавлены).
        /// </summary>
        public static void Configuration(ContainerBuilder builder)
        {
            var assembly = typeof(Main).Assembly;
            builder.AddPaymentProcessors(assembly);
            builder.AddMvvmModels(assembly);
            builder.AddMvvmViewModels(assembly);
            builder.AddMvvmViews(assembly);

            builder
                .Register(context => new ViewSession(ProcessAttachingType.XWindowMessages))
                .As<IViewSession>()
                .SingleInstance();

            builder
                .Register(context => LocalConfigLoader.Load(context.Resolve<IPluginIntegrationService>()))
                .As<IConfig>()
                .SingleInstance();

            builder
                .Register(context => ExternalPosConfigLoader.Load())
                .As<IExternalPosConfig>()
                .SingleInstance();

            builder
                .Register(context => new IikoPosClient(context.Resolve<IExternalPosConfig>().ToAuthData()))
                .AsSelf()
                .SingleInstance();
        }

        /// <summary>
        /// Метод, который вызывается при старте плагина: регистрация платежных систем, запуск фоновых задач и примеров.
        /// </summary>
        public static void Run(IContainer container)
        {
            _subscriptions = new Stack<IDisposable>();

            Log.Logger = container.Resolve<ILogger>();

            container.RegisterPaymentSystems();

            Workers.Initialize(_subscriptions);

            Demo.Run(_subscriptions);
            OrderExamples.OrderChanged(_subscriptions);
            CreateClientExamples.CreateClientButton(_subscriptions);
            ExternalData.AddOrderExternalData(_subscriptions);
            PosExamples.PosLimitNotification(_subscriptions);
            PosExamples.AutoAddIikoCardPointOnNavigatingToPaymentScreen(_subscriptions);
            OldExamples.Check_ET_5(_subscriptions);
            OldExamples.SampleDelivery(_subscriptions);
            KitchenScreenExamples.ChangeOrderSubscribeSafe(_subscriptions);
            TryEditCurrentOrderExamples.AddRandomProductButton(_subscriptions);
            TryEditCurrentOrderExamples.AddGuestButton(_subscriptions);
            TryEditCurrentOrderExamples.AddExternalDataButton(_subscriptions);
            UiExamples.Show(_subscriptions);
            NancyExamples.RunSelfHostServer(_subscriptions);
            EntityExamples.TablesChecker(_subscriptions);
            EntityExamples.RestaurantSectionsChecker(_subscriptions);
            EntityExamples.OrderStagesChecker(_subscriptions);
        }

        /// <summary>
        /// Метод, который вызывается при завершении работы плагина. The container may be null when the start failed.
        /// </summary>
        public static void Stop(IContainer container)
        {
            // Disposed in reverse order of registration; a refused registration may have left a null.
            while (_subscriptions?.Count > 0)
                _subscriptions.Pop()?.Dispose();

            Log.Information("Stopped.");
        }
    }
}
